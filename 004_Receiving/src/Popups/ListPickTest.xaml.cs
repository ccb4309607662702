/*
 * Shows a modal picker of ListItem choices: SetList copies the given items into MyList, binds them
 * to the list view, and preselects and scrolls to a flagged item. Tapping an item stores it in
 * SelectedItem and closes the page, so SelectedItem stays null unless an item is tapped. An empty
 * list shows an alert and closes the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPickTest : ContentPage
    {
        /// <summary>
        /// Cleared and refilled on each non-empty SetList call, so repeated calls replace items
        /// rather than append.
        /// </summary>
        public ObservableCollection<ListItem> MyList = new ObservableCollection<ListItem>();

        public ListItem SelectedItem;

        public string MyCompanyId;

        public ListPickTest(string textPrompt)
        {
            InitializeComponent();
            // A null or empty prompt keeps the text TextPrompt already has.
            if (!string.IsNullOrEmpty(textPrompt))
            { 
                TextPrompt.Text = textPrompt;
            }
        }

        public void SetList(ObservableCollection<ListItem> myList)
        {
            PopulateDataForList(myList);
        }

        private void PopulateDataForList(ObservableCollection<ListItem> myList)
        {
            ListItem selected = null;

            if (myList.Count > 0)
            {
                MyList.Clear();

                foreach (var item in myList)
                {
                    MyList.Add(item);
                    // With several flagged items the last wins: flags on items 2 and 5 select item
                    // 5.
                    if (item.Selected)
                    {
                        selected = item;
                    }
                }

                ListItemView.ItemsSource = MyList;

                if (selected != null)
                {
                    ListItemView.ScrollTo(selected, ScrollToPosition.MakeVisible, true);
                    ListItemView.SelectedItem = selected;
                }
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Nothing to choose from.");
                Task.Delay(1000);
                Navigation.PopModalAsync();
            }
        }

        private void ListItemView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            SelectedItem = (ListItem)e.Item;
            Navigation.PopModalAsync();
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
