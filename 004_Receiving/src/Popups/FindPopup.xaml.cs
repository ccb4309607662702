using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Receiving.Pages;
using Xamarin.Forms.Xaml;

namespace Receiving.Popups
{
    /// <summary>
    /// Asks for a code to find in place of a scan and hands it to the calling page; on the
    /// invoice pages it can be a vendor item number instead of a barcode.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindPopup : PopupPage
    {
        private readonly ScanPage Caller;

        public FindPopup(ScanPage caller)
        {
            Caller = caller;
            InitializeComponent();
            VonChoice.IsVisible = caller is LineItemList || caller is LineItemDetail;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FindEntry.Text = "";
            FindEntry.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            CancelButton_Clicked(CancelButton, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The popup closes before the caller handles the code, so any list the caller opens goes
        /// on top.
        /// </summary>
        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            string dataToFind = FindEntry.Text?.Trim();
            await PopupNavigation.PopAsync();
            if (string.IsNullOrEmpty(dataToFind))
            {
                Caller.DestinationType = Caller.DestinationType;
                return;
            }

            switch (Caller)
            {
                case Inquiry inquiry:
                    inquiry.HandleFindCommand(dataToFind);
                    break;
                case LineItemList list when VonSwitch.IsToggled:
                    list.HandleVonFindCommand(dataToFind);
                    break;
                case LineItemList list:
                    list.HandleFindCommand(dataToFind);
                    break;
                case LineItemDetail detail when VonSwitch.IsToggled:
                    detail.HandleVonFindCommand(dataToFind);
                    break;
                case LineItemDetail detail:
                    detail.HandleFindCommand(dataToFind);
                    break;
                case PhysicalCount count:
                    count.HandleFindCommand(dataToFind);
                    break;
                case SimplePhysicalCount simpleCount:
                    simpleCount.HandleFindCommand(dataToFind);
                    break;
                case Lottery lottery:
                    lottery.HandleFindCommand(dataToFind);
                    break;
            }
        }

        /// <summary>
        /// Scans go to the caller again, and the caller closes the way it provides.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            Caller.DestinationType = Caller.DestinationType;
            switch (Caller)
            {
                case LineItemDetail detail:
                    // Its Closing closes this popup.
                    detail.Closing(CancelButton);
                    return;
                case Inquiry inquiry:
                    inquiry.Closing(CancelButton);
                    break;
                case PhysicalCount count:
                    count.TurnOnScanning();
                    break;
                case SimplePhysicalCount simpleCount:
                    simpleCount.ReturnFocus();
                    break;
            }
            await PopupNavigation.PopAsync();
        }
    }
}
