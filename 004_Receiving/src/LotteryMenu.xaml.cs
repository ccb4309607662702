/*
 * Menu page that opens a Lottery page modally in one of four modes, one per button: receiving,
 * activate, count or return. On creation it reloads settings into the shared
 * MainSettings.CurrentSettings and uses them to decide which buttons can be pressed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LotteryMenu : ContentPage
    {
        public LotteryMenu()
        {
            InitializeComponent();
            MainSettings.CurrentSettings = AppSettings.GetSettings();
            // Activation is offered only when lotteries are not already activated on receipt.
            LotteryActivationButton.IsEnabled = !MainSettings.CurrentSettings.LotteryActivateOnReceipt;
            // The count button's enabled state simply mirrors the count-enabled setting.
            if (MainSettings.CurrentSettings.LotteryCountEnabled)
                LotteryCountButton.IsEnabled = true;
            else
                LotteryCountButton.IsEnabled = false;
        }

        private void LotteryReceivingButton_OnClicked(object sender, System.EventArgs e)
        {
            var vw = new Lottery(MyLotteryType.Receiving);
            // Settings are reloaded after the Lottery page has already been constructed.
            MainSettings.CurrentSettings = AppSettings.GetSettings();
            Navigation.PushModalAsync(vw);
        }

        private void LotteryActivationButton_OnClicked(object sender, System.EventArgs e)
        {
            var vw = new Lottery(MyLotteryType.Activate);
            Navigation.PushModalAsync(vw);
        }

        private void LotteryCountButton_OnClicked(object sender, System.EventArgs e)
        {
            var vw = new Lottery(MyLotteryType.Count);
            Navigation.PushModalAsync(vw);
        }

        private void LotteryReturn_OnClicked(object sender, System.EventArgs e)
        {
            var vw = new Lottery(MyLotteryType.Return);
            Navigation.PushModalAsync(vw);
        }
    }
}
