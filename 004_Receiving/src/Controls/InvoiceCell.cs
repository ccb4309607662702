/*
 * Shows one purchase invoice per row of the invoice list. It shows a checkbox, the invoice number,
 * the vendor name and two buttons in a five-column grid. The cell expects its BindingContext to be
 * a TransactionHeader. The buttons expect the cell to sit three parents below an InvoicePage.
 * Ticking the checkbox saves the whole header right away through DALLocal. Details opens
 * InvoiceDetails for the header, and Items opens LineItemList for the header and its vendor.
 */
using Receiving.Pages;
using Xamarin.Forms;

namespace Receiving.Controls
{
	class InvoiceCell : ViewCell
	{
		public Label lblInvoiceNumber;

		public InvoiceCell()
		{
			lblInvoiceNumber = new Label()
			{
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,

            };
            var switchTransactionComplete = new Switch()
            {
            IsVisible = false,

            };

            Label lblVendor = new Label()
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
        };

            var checkmark = new CustomCheckbox();

            Button btn_Details = new Button()
            {
                Text = "Details",
                VerticalOptions = LayoutOptions.Center,
                FontSize = 10,
				HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            btn_Details.Clicked += (s, e) =>
            {
                // Parent.Parent.Parent follows the layout InvoicePage builds: the cell's ListView,
                // then the _fullPage StackLayout, then the InvoicePage itself. If the cell is
                // placed anywhere else, this cast throws. The Add button in InvoicePage passes
                // true as the third argument, and this row passes false.
                Application.Current.MainPage.Navigation.PushModalAsync(new InvoiceDetails((TransactionHeader)BindingContext,
                    (InvoicePage)Parent.Parent.Parent, false), false);
            };

            Button btn_Items = new Button()
			{
				Text = "Items",
				VerticalOptions = LayoutOptions.Center,
				FontSize = 10,
				HorizontalOptions = LayoutOptions.EndAndExpand,
			};
			btn_Items.Clicked += (s, e) =>
			{
				// The header id and vendor id go both into the constructor and into the two
				// Selected properties below, so the page gets the same values both ways.
				var detailPage = new LineItemList(((TransactionHeader)BindingContext).HeaderId, ((TransactionHeader)BindingContext).VendorID, (InvoicePage)Parent.Parent.Parent);
				detailPage.SelectedVendorID = ((TransactionHeader)BindingContext).VendorID;
				detailPage.SelectedTransactionHeaderID = ((TransactionHeader)BindingContext).HeaderId;
				Application.Current.MainPage.Navigation.PushModalAsync(detailPage);
			};

            checkmark.CheckedChanged += (s, e) =>
            {
                string Error;
                // The bound TransactionHeader is saved as a whole, and the checkbox writes
                // TransactionComplete. Only an Error result raises an alert, and the message text
                // is added to it.
                if (DALLocal.InsertUpdateInvoice(out Error, (TransactionHeader)BindingContext) == DALLocal.AddUpdateResult.Error)
                    DependencyService.Get<IMessage>().ShortAlert("Unable to save invoice " + Error);
            };

            // The star weights add up to 7.4. For example, the checkbox column gets 0.8/7.4, about
            // 11% of the row width, and each of the three 1.7 columns gets about 23%.
            Grid grid = new Grid
            {
                Padding = new Thickness(0),
                RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star }
				},
                ColumnDefinitions = {
					new ColumnDefinition { Width= new GridLength(0.8, GridUnitType.Star) },
					new ColumnDefinition { Width= new GridLength(1.7, GridUnitType.Star) },
					new ColumnDefinition { Width= new GridLength(1.7, GridUnitType.Star) },
                    new ColumnDefinition {Width = new GridLength(1.7, GridUnitType.Star)},
					new ColumnDefinition { Width= new GridLength(1.5, GridUnitType.Star) },
				}
            };

			grid.Children.Add(checkmark, 0, 0);
            // Invoice number goes in column 1 and vendor in column 2. This matches the order of
            // the tappable header labels in InvoicePage.
            grid.Children.Add(lblInvoiceNumber, 1, 0);
            grid.Children.Add(lblVendor, 2, 0);
            grid.Children.Add(btn_Details, 3, 0);
            grid.Children.Add(btn_Items, 4, 0);
            View = grid;
            // set the bindings

            lblInvoiceNumber.SetBinding(Label.TextProperty, new Binding("InvoiceNumber", stringFormat: "{0}"));
            lblVendor.SetBinding(Label.TextProperty, new Binding("VendorName", stringFormat: "{0}"));
            btn_Details.SetBinding(Button.CommandParameterProperty, new Binding("HeaderId"));
            btn_Items.SetBinding(Button.CommandParameterProperty, new Binding("HeaderId"));

            checkmark.SetBinding(CustomCheckbox.CheckedProperty, new Binding("TransactionComplete"));
		}
	}
}
