/*
 * Lets the user enter a POS sales amount for a Lottery caller. The constructor disables the caller
 * and pre-fills the entry with the existing value. The close button parses the text, hands the
 * amount back and re-enables the caller. The back button clears the caller's CheckShift, restores
 * lottery scanning and pops the popup.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetPOSSales : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set only by the two-argument constructor, so it stays null when the parameterless one is
        /// used.
        /// </summary>
        private Lottery LRCaller;

        public GetPOSSales()
        {
            InitializeComponent();
        }

        public GetPOSSales(Lottery caller, decimal existingPosSales)
        {
            LRCaller = caller;
            LRCaller.IsEnabled = false;
            InitializeComponent();
            POSSales.Text = existingPosSales.ToString();
            POSSales.Unfocus();
            Task.Delay(200);
            POSSales.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            LRCaller.CheckShift = false;
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.LotteryReceiving);
            Rg.Plugins.Popup.Services.PopupNavigation.PopAsync();
            return true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            POSSales.Unfocus();
            await Task.Delay(500);
            POSSales.Focus();
        }


        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            decimal _sales;

            // Text that fails to convert is sent back as 0 instead of raising an error.
            try
            {
                _sales = Convert.ToDecimal(POSSales.Text);
            }
            catch (Exception)
            {
                _sales = 0;
            }

            if (LRCaller != null)
            {
                LRCaller.SetPOSSales(_sales);
                LRCaller.IsEnabled = true;
            }
        }
    }
}
