/*
 * Shows a popup list of ListItem choices, copying the given items into its own bound collection
 * and preselecting one. A tap disables the list for one second, pops the popup, then passes the
 * tapped item, company id and both flags to the caller's delegate. When built with stopScanning,
 * the scanner is turned off, and the back button reports a null item before popping.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Receiving.Pages;
using static MainSettings;

namespace Receiving.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPick : ListResponse
    {
        public delegate void SetCallbackDelegate(ListItem selectedItem, string companyId, bool stopScanning, bool isVon);
        public SetCallbackDelegate SetCallbackInstance;
        public ObservableCollection<ListItem> MyList = new ObservableCollection<ListItem>();
        private bool StopScanning;
        private bool IsVon;
        public string MyCompanyId;

        public ListPick(string textPrompt, ObservableCollection<ListItem> myList, SetCallbackDelegate myCallbackParam, string CompanyID, bool stopScanning, bool isVon)
        {
            InitializeComponent();
            MyCompanyId = CompanyID;
            StopScanning = stopScanning;
            IsVon = isVon;

            if (StopScanning)
            {
                DependencyService.Get<IMessage>().SetScannerState(ScannerStateType.Off);
            }
            
            if (!string.IsNullOrEmpty(textPrompt))
            {
                TextPrompt.Text = textPrompt;
            }
            SetCallbackInstance = myCallbackParam;

            PopulateDataForList(myList);
        }

        public void MakeVolumeVisible()
        {
            Volume.IsVisible = true;
        }

        private void PopulateDataForList(ObservableCollection<ListItem> myList)
        {
            ListItem selectedItem = null;
            // With an empty list, an alert is shown and the list view is left without an items
            // source.
            if (myList.Count <= 0)
            {
                DependencyService.Get<IMessage>().LongAlert("Nothing to choose from.");
                Task.Delay(1000);
                return;
            }
            MyList.Clear();
            foreach (var item in myList)
            {
                MyList.Add(item);
                // Each later item marked Selected replaces an earlier one, so the last marked item
                // is the one selected and centered.
                if(item.Selected)selectedItem = item;
            }
            ListItemView.ItemsSource = MyList;
            if (selectedItem == null) return;
            ListItemView.ScrollTo(selectedItem, ScrollToPosition.Center, true);
            ListItemView.SelectedItem = selectedItem;
        }

        protected override bool OnBackButtonPressed()
        {
            if (StopScanning)
            {
                // The delegate is called only when scanning was stopped, with a null item meaning
                // nothing was chosen.
                SetCallbackInstance(null, MyCompanyId, StopScanning, IsVon);
            }

            var task = PopupNavigation.PopAsync();
            return base.OnBackButtonPressed();
        }

        #region Overrided methods
        /// <summary>
        /// Returns an already completed task for each animation hook.
        /// </summary>
        protected override Task OnDisappearingAnimationBegin()
        {
            return Task.FromResult(1);
        }

        protected override Task OnAppearingAnimationEnd()
        {
            return Task.FromResult(1);
        }
        #endregion

        private async void ListItemView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Disabling the list blocks further taps until ListCallback runs one second later.
            ListItemView.IsEnabled = false;
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), ListCallback);
            await PopupNavigation.PopAsync();
            var stuff = (ListItem) e.Item;
            // The delegate runs only after the popup has been popped.
            SetCallbackInstance(stuff, MyCompanyId, StopScanning, IsVon);
        }


        /// <summary>
        /// Returning false makes Device.StartTimer fire this once instead of repeating.
        /// </summary>
        private bool ListCallback()
        {
            ListItemView.IsEnabled = true;
            return false;
        }

        private async void Volume_Clicked(object sender, EventArgs e)
        {
            // Opens the volume popup on top of this one.
            await PopupNavigation.PushAsync(new ErrorVolume());
        }
    }
}
