/*
 * Shows a popup that asks for a reference number for a calling Lottery page, which stays disabled
 * while the popup is open. Close parses the entered text, passes it back through SetReference and
 * re-enables the caller. Back clears the caller's CheckShift and pops the popup without passing a
 * value.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using System.Runtime;

namespace Receiving.Popups
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class GetReference : PopupPage
    {
        Lottery LRCaller;

        public GetReference()
        {
            InitializeComponent ();
        }
        /// <summary>
        /// The entry starts with the caller's current value.
        /// </summary>
        public GetReference (Lottery caller, string existingValue)
        {
            LRCaller = caller;
            caller.IsEnabled = false;

            InitializeComponent ();

            ReferenceEntry.Text = existingValue;
            ReferenceEntry.Unfocus();
            ReferenceEntry.Focus();

        }

        protected override bool OnBackButtonPressed()
        {
            LRCaller.CheckShift = false;
            PopupNavigation.PopAsync();
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            ReferenceEntry.Unfocus();
            // Refocuses the entry half a second after the popup appears.
            await Task.Delay(500);
            ReferenceEntry.Focus();            
            
        }
        void CloseButton_Clicked(object sender, System.EventArgs e)
        {
            int nReference;
            try
            {
                // Null text gives 0. Text such as "abc", or a value past Int32 range, throws and
                // is caught, so the caller gets "0".
                nReference = Convert.ToInt32(ReferenceEntry.Text);
            }
            catch (Exception )
            {
                nReference = 0;
            }

            // Null when the parameterless constructor was used.
            if (LRCaller != null)
            {
                LRCaller.SetReference(nReference.ToString());
                LRCaller.IsEnabled = true;
            }
        }






    }
}
