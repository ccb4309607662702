/*
 * Lists "Purchase" invoices and lets the user sort them, add one, or delete one. The whole layout
 * is rebuilt every time the page appears. The list only loads if a web-service URL is set in
 * MainSettings. Each load reads all invoices from DALLocal and fills in each VendorName from
 * MasterDAL. It then sorts a copy and sets it as the ListView source. The result is kept in the
 * static _invoiceList, which is replaced with a new collection on every load rather than changed
 * in place. Rows are drawn by InvoiceCell, which reaches back to this page through its parent
 * chain.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Receiving.Controls;
using Receiving.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Receiving.Pages
{
	public class InvoicePage : ContentPage
	{
		private ListView _listV;
		StackLayout _stackButtons, _fullPage;
        /// <summary>
        /// Shared by every instance and by any code that reads it. It always holds the result of
        /// the most recent load.
        /// </summary>
        public static ObservableCollection<TransactionHeader> _invoiceList;

        /// <summary>
        /// The UI is built in OnAppearing rather than here. This means each time the page appears,
        /// new controls are created and the data is queried again.
        /// </summary>
        public InvoicePage()
		{
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            InvoicePageStart();

            DependencyService.Get<IMessage>().HideKeyboard();
        }

        public void InvoicePageStart()
        {
            Title = "Invoices";
            // _fullPage has to be this page's Content and hold _listV directly. InvoiceCell relies
            // on that chain to find this page.
            _fullPage = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };
            _stackButtons = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            Label _title = new Label()
            {
                Text = "Invoice",
                FontSize = 28,
                TextColor = Color.Black,
            };

            _fullPage.Children.Add(_title);
            Button _addInvoice = new Button()
            {
                FontSize = 24,
            };
            _addInvoice.Text = "Add";
            // The button is turned off while the modal push runs, so a double tap can't open two
            // detail pages. The finally block turns it back on even when the push throws, and the
            // exception is dropped without a message.
            _addInvoice.Clicked += async (s, e) =>
            {
                try
                {
                    _addInvoice.IsEnabled = false;
                    var button = (Button)s;
                    // The page's own BindingContext is passed as the header. If it is null, the
                    // cast gives null.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new InvoiceDetails((TransactionHeader)BindingContext, this, true));
                }
                catch (Exception)
                { }
                finally
                {
                    _addInvoice.IsEnabled = true;
                }
            };

            _stackButtons.Children.Add(_addInvoice);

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
					new ColumnDefinition { Width= new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition {Width = new GridLength(1.6, GridUnitType.Star)},
					new ColumnDefinition { Width= new GridLength(1.4, GridUnitType.Star) },
				}
            };
            Label label = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Label label2 = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            TapGestureRecognizer vTap = new TapGestureRecognizer();
            // Tapping a header label queries the database again and sorts the fresh result, rather
            // than re-sorting the rows already shown.
            vTap.Tapped += (s, e) =>
            {
                LoadDataOrderedByVendor();
            };

            label2.GestureRecognizers.Add(vTap);
            Label label3 = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            TapGestureRecognizer iTap = new TapGestureRecognizer();
            iTap.Tapped += (s, e) =>
            {
                LoadDataOrderedByInvoiceNumber();
            };
            label3.GestureRecognizers.Add(iTap);

            // add 3 labels to grid
            grid.Children.Add(label, 0, 0);
            grid.Children.Add(label3, 1, 0);
            grid.Children.Add(label2, 2, 0);
            label.Text = "";
            label3.Text = "Invoice Number";
            label2.Text = "Vendor";
            _listV = new ListView()
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.Start,
                ItemTemplate = new DataTemplate(typeof(InvoiceCell)),
            };
            // Clearing the selection stops rows from staying highlighted. The event this raises
            // carries a null item, so it just sets null again and stops there.
            _listV.ItemSelected += (sender, e) => ((ListView)sender).SelectedItem = null;
            _fullPage.Children.Add(_stackButtons);
            _fullPage.Children.Add(grid);
            _fullPage.Children.Add(_listV);
            Content = _fullPage;


            string settings;
            // Load fills the static MainSettings values. Without a non-blank WebServiceUrl the
            // list is never loaded and stays empty.
            MainSettings.Load(out settings);
            {
                if (!string.IsNullOrWhiteSpace(MainSettings.WebServiceUrl))
                {

                    LoadDataOrderedByInvoiceNumber();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        
        protected override bool OnBackButtonPressed()
        {
            // The modal is popped here, and the press is reported handled so nothing pops again.
            Navigation.PopModalAsync();
            return true;
        }

        /// <summary>
        /// Turns JSON text into a collection of TransactionFamily objects. The text is first
        /// encoded as UTF-16 bytes for the reader. Malformed JSON makes ReadObject throw. The
        /// stream is disposed once the result is returned.
        /// </summary>
        public static ObservableCollection<TransactionFamily> DeSerialize(string datatoDeserialize)
        {
            
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(ObservableCollection<TransactionFamily>));
            ObservableCollection<TransactionFamily> items;

                using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(datatoDeserialize)))
            {
                items = (ObservableCollection<TransactionFamily>)deserializer.ReadObject(ms);
                return items;
            }
        }

        public void Refresh()
        {
            // Reloads in the order the store returns the rows, with no sort applied.
            LoadData();
        }


        public async void GoBack()
        {
            await this.Navigation.PopModalAsync();
        }

        private void LoadData()
        {
            string Error;

                _invoiceList = DALLocal.GetAllInvoices(out Error, "Purchase");
  
            foreach (var head in _invoiceList)
            {
                // A vendor lookup that returns null becomes an empty string, so the label shows
                // blank instead of null.
                head.VendorName = MasterDAL.GetVendor(head.VendorID, out Error) ?? "";
            }

            _listV.ItemsSource = _invoiceList;
            

        }

        /// <summary>
        /// Opens the line items of one header for the given vendor, with this page as the owner.
        /// </summary>
        public async void OpenLatestDetails(int headerID, string VendorID)
        {
            var detailPage = new LineItemList(headerID, VendorID, this);
            await Application.Current.MainPage.Navigation.PushModalAsync(detailPage);
        }

        private void LoadDataOrderedByTotal()
        {
            string Error;

                _invoiceList = DALLocal.GetAllInvoices(out Error, "Purchase");

            foreach (var head in _invoiceList)
            {
                head.VendorName = MasterDAL.GetVendor(head.VendorID, out Error) ?? "";
            }

            // OrderBy doesn't sort in place, so a new collection is built from its result. The
            // sort is stable. For example, totals 50, 12.5, 50 come out as 12.5, then the first
            // 50, then the second 50.
            _invoiceList = new ObservableCollection<TransactionHeader>(_invoiceList.OrderBy(order => order.InvoiceTotal)
                .ToList());

            _listV.ItemsSource = _invoiceList;
            
        }

        private void LoadDataOrderedByVendor()
        {
            string Error;
                
            _invoiceList = DALLocal.GetAllInvoices(out Error, "Purchase");

            foreach (var head in _invoiceList)
            {
                head.VendorName = MasterDAL.GetVendor(head.VendorID, out Error) ?? "";
            }

            // Vendor names are compared as strings, so any invoice whose vendor lookup gave ""
            // comes before every named vendor.
            _invoiceList = new ObservableCollection<TransactionHeader>(
               _invoiceList.OrderBy(order => order.VendorName)
                   .ToList());

            _listV.ItemsSource = _invoiceList;
        }

        private void LoadDataOrderedByInvoiceNumber()
        {
            string Error;

                _invoiceList = DALLocal.GetAllInvoices(out Error, "Purchase");
  
            foreach (var head in _invoiceList)
            {
                head.VendorName = MasterDAL.GetVendor(head.VendorID, out Error) ?? "";
            }

            // InvoiceNumber is a string, so the order is by text, not by number. For example,
            // "100" comes before "20".
            _invoiceList = new ObservableCollection<TransactionHeader>(_invoiceList.OrderBy(order => order.InvoiceNumber)
                .ToList());

            _listV.ItemsSource = _invoiceList;
            
        }

        /// <summary>
        /// The sender must be an Image whose BindingContext is a TransactionHeader. Dimming the
        /// image for 200 ms gives visible feedback before the confirmation prompt. If the user
        /// confirms, the header and its children are deleted and the unsorted list is reloaded. If
        /// the delete fails, its error text is shown.
        /// </summary>
        async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            try
            {
                var image = (Image)sender;
                image.Opacity = .5;
                await Task.Delay(200);

                int TransactionHeaderID = ((TransactionHeader)((Image)sender).BindingContext).HeaderId;
                string InvoiceNumber = ((TransactionHeader)((Image)sender).BindingContext).InvoiceNumber;

                if (await DisplayAlert("Delete Invoice?", "Are you sure you want to delete invoice " + InvoiceNumber + "?", "Yes", "No"))
                {
                    string Error;
                    bool worked = DALLocal.DeleteTransactionAndChildren(out Error, TransactionHeaderID);
                    if (worked)
                    {
                        image.Opacity = 1;
                        LoadData();
                    }
                    else
                    {
                        image.Opacity = 1;
                        await DisplayAlert("Error", "Error Deleting Invoice " + Error, "Ok");
                    }
                }
                // This also restores the opacity when the user answers No.
                image.Opacity = 1;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Error Deleting Invoice " + ex.Message, "Ok");
            }
        }

    }
}
