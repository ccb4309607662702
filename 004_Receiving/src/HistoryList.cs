using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Receiving
{
    /// <summary>
    /// A modal list of what was entered under one header. Tapping a row hands it back to the
    /// calling page and closes the list; a row's Delete removes it and reloads the list.
    /// </summary>
    public class HistoryList<T> : ContentPage
    {
        protected HistoryList(string title, Func<ObservableCollection<T>> load, Action<T> choose, Action<T> delete, params string[] columns)
        {
            Title = title;
            var list = new ListView { ItemsSource = load() };
            list.ItemTemplate = new DataTemplate(() =>
            {
                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                foreach (var column in columns)
                {
                    var label = new Label { FontSize = 18, VerticalOptions = LayoutOptions.Center };
                    label.SetBinding(Label.TextProperty, column);
                    row.Children.Add(label);
                }
                var deleteButton = new Button { Text = "Delete", FontSize = 14, HorizontalOptions = LayoutOptions.EndAndExpand };
                deleteButton.Clicked += (s, e) =>
                {
                    delete((T)deleteButton.BindingContext);
                    list.ItemsSource = load();
                };
                row.Children.Add(deleteButton);
                return new ViewCell { View = row };
            });
            // The caller takes the row before the list closes, so its OnAppearing sees it.
            list.ItemTapped += async (s, e) =>
            {
                choose((T)e.Item);
                await Navigation.PopModalAsync();
            };
            Content = new StackLayout { Children = { new Label { Text = title, FontSize = 28, TextColor = Color.Black }, list } };
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();
            return true;
        }
    }

    /// <summary>
    /// The counts of a physical count header, newest first.
    /// </summary>
    public class CountHist : HistoryList<TransactionItemPkgCount>
    {
        public CountHist(TransactionHeader header, PhysicalCount caller)
            : base("Count History", () => DALLocal.GetCountsForInvoice(out string error, header.HeaderId, false),
                  count => caller.HandleHistoryCommand(count.Barcode, count.SellQty), DALLocal.DeletePhysicalCountRecord,
                  "Name", "Package", "Count")
        {
        }
    }

    /// <summary>
    /// The packs of a lottery header, newest first.
    /// </summary>
    public class LotteryHist : HistoryList<TransactionItem>
    {
        public LotteryHist(TransactionHeader header, Lottery caller)
            : base("Lottery History", () => DALLocal.GetLineItemsForInvoice(out string error, header.HeaderId, false),
                  item => caller.HandleHistoryCommand(item.LotteryInstantGameNumber, item.LotteryInstantGamePackNumber, item.LotteryInstantGameTicketNumber),
                  DALLocal.DeleteLotteryRecord, "LotteryInstantGameNumber", "LotteryInstantGamePackNumber", "LotteryInstantGameTicketNumber", "Name")
        {
        }
    }
}
