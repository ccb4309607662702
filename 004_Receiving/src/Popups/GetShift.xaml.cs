/*
 * Collects a shift number for a calling PhysicalCount or Lottery page, which each non-default
 * constructor stores and disables while the popup is up. The close button parses the entry and
 * hands the integer back through that caller's SetShift, then re-enables it. The back button
 * clears the Lottery caller's CheckShift flag and pops the popup.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetShift : PopupPage
    {
        private PhysicalCount Caller;
        private Lottery LRCaller;
        public GetShift()
		{
			InitializeComponent();
        }

		public GetShift(PhysicalCount caller, string shift)
		{

			Caller = caller;
			// Disabling the caller blocks input to it while the popup is open; CloseButton_Clicked
			// turns it back on.
			Caller.IsEnabled = false;
			InitializeComponent();
			ShiftEntry.Text = shift;
			ShiftEntry.Unfocus();
            ShiftEntry.Focus();
		}

		public GetShift(Lottery caller, string shift)
		{

			LRCaller = caller;
			LRCaller.IsEnabled = false;
			InitializeComponent();
			ShiftEntry.Text = shift;
			ShiftEntry.Unfocus();
            ShiftEntry.Focus();
		}

		public GetShift(PhysicalCount caller)
		{

			Caller = caller;
			Caller.IsEnabled = false;
			InitializeComponent();
			ShiftEntry.Text = "";
			ShiftEntry.Unfocus();
            ShiftEntry.Focus();
		}

		protected override bool OnBackButtonPressed()
        {
            if (LRCaller != null) LRCaller.CheckShift = false;
            PopupNavigation.PopAsync();
            return true;
        }

		protected override async void OnAppearing()
		{
			base.OnAppearing();
            ShiftEntry.Unfocus();
			await Task.Delay(200);
            ShiftEntry.Focus();
		}

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            int Shift;
			try
			{
				// Empty, non-numeric or out-of-range text throws and is caught, so "", "abc" and
				// "99999999999" all become 0.
				Shift = Convert.ToInt32(ShiftEntry.Text);
			}
			catch (Exception)
			{
				Shift = 0;
			}

			// Each constructor sets at most one caller, so only one branch runs; with the
			// parameterless constructor neither is set and the click does nothing.
			if (Caller != null)
			{
				Caller.SetShift(Shift);
				Caller.IsEnabled = true;
			}
            else if (LRCaller != null)
            {
				LRCaller.SetShift(Shift);
				LRCaller.IsEnabled = true;
            }
        }
    }
}
