/*
 * Shows a modal list of vendor items, lets a barcode scan replace the list with the vendors that
 * match that barcode, and returns the tapped item through a caller-supplied delegate along with
 * the company ID given at construction. The constructor fills MyList from the caller's collection.
 * SetScanData moves each scan to the main thread, where NarrowListOfVendorsToBarcode looks up
 * vendors and rebuilds the list through PopulateDataForList. Tapping an item closes the modal
 * first and only then invokes the callback, and the scanner is switched off when the page
 * disappears.
 */
using Receiving.Pages;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorListPick : ScanPage
    {
        /// <summary>
        /// Callback signature: it receives the tapped ListItem and the company ID stored in
        /// MyCompanyId.
        /// </summary>
        public delegate void SetCallbackDelegate(ListItem selectedItem, string companyId);

        public SetCallbackDelegate SetCallbackInstance;
        public string MyCompanyId;

        public VendorListPick(string textPrompt, ObservableCollection<ListItem> myList, SetCallbackDelegate myCallbackParam, string CompanyID)
        {
            InitializeComponent();

            // A null or empty prompt leaves TextPrompt's existing text unchanged.
            if (!string.IsNullOrEmpty(textPrompt))
            {
                TextPrompt.Text = textPrompt;
            }

            SetCallbackInstance = myCallbackParam;
            MyCompanyId = CompanyID;
            PopulateDataForList(myList);
        }

        // Allows us to dismiss the current MODAL VIEW when back button is pressed.
        /// <summary>
        /// Allows us to dismiss the current MODAL VIEW when back button is pressed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();
            return true;
        }

        protected override void SetScanData(string barcode)
        {
            // The lookup and list rebuild run on the main thread because they change ListItemView
            // and its selection.
            Device.BeginInvokeOnMainThread(() =>
            {
                NarrowListOfVendorsToBarcode(barcode, (ListItem)ListItemView.SelectedItem);
            });
        }

        /// <summary>
        /// If a lookup error is reported, the alert is shown and the list is left as it was.
        /// Otherwise the previously selected vendor is marked again by exact name match, so the
        /// selection survives the narrowing. For example, if "Acme" was selected and the scan
        /// returns Acme and Beta, Acme gets Selected set and is scrolled to and reselected.
        /// </summary>
        private void NarrowListOfVendorsToBarcode(string barcode, ListItem selectedItem = null)
        {
            string errMsg;
            var vendors = MasterDAL.VendorsByBarcode(barcode, out errMsg);
            if (!string.IsNullOrEmpty(errMsg))
            {
                DependencyService.Get<IMessage>().LongAlert(errMsg);
                return;
            }
            var narrowed = new ObservableCollection<ListItem>();

            if (vendors.Any())
            {
                foreach (Vendor vendor in vendors)
                {
                    var listItem = new ListItem
                    {
                        VisibleName = vendor.Name,
                        Code = vendor.Code,
                        GuidID = vendor.VendorID,
                        IsAuthorized = vendor.IsAuthorized
                    };
                    narrowed.Add(listItem);
                    if (selectedItem != null && !string.IsNullOrEmpty(selectedItem.VisibleName) && vendor.Name == selectedItem.VisibleName)
                    {
                        listItem.Selected = true;
                    }
                }

                PopulateDataForList(narrowed);
            }
            else
            {
                // An empty result still goes through PopulateDataForList, so the alert is followed
                // by an empty list.
                DependencyService.Get<IMessage>().LongAlert("No vendors match this upc.");
                PopulateDataForList(narrowed);
            }
        }

        /// <summary>
        /// Copies the items into MyList, replacing its contents. If several items have Selected
        /// set, the last one wins and is centered and selected; an empty collection just clears the
        /// list.
        /// </summary>
        private void PopulateDataForList(ObservableCollection<ListItem> myList)
        {
            ListItem itemToKeepSelected = null;

            if (myList.Count > 0)
            {
                MyList.Clear();
                foreach (var item in myList)
                {
                    MyList.Add(item);
                    if (item.Selected)
                    {
                        itemToKeepSelected = item;
                    }
                }
                ListItemView.ItemsSource = MyList;
                if (itemToKeepSelected != null)
                {
                    ListItemView.ScrollTo(itemToKeepSelected, ScrollToPosition.Center, true);
                    ListItemView.SelectedItem = itemToKeepSelected;
                }
            }
            else
            {
                MyList.Clear();
                ListItemView.ItemsSource = MyList;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
        }

        protected override void OnAppearing()
        {
            // Set before base.OnAppearing so the value is already in place when the base page's
            // appearing logic runs.
            DestinationType = MainSettings.ScannerStateType.VendorListPick;
            base.OnAppearing();
        }

        private async void ListItemView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Disabling the list blocks a second tap while the modal closes. The timer re-enables
            // it after 1000 ms, and because ListCallback returns false it fires only once.
            ListItemView.IsEnabled = false;
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), ListCallback);
            await Navigation.PopModalAsync();
            SetCallbackInstance((ListItem)e.Item, MyCompanyId);
        }

        bool ListCallback()
        {
            ListItemView.IsEnabled = true;
            return false;
        }

        /// <summary>
        /// Collection bound as ItemsSource. Its contents are replaced in place rather than swapping
        /// in a new instance.
        /// </summary>
        public ObservableCollection<ListItem> MyList = new ObservableCollection<ListItem>();
    }
}
