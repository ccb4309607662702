/*
 * Popup page with a slider for the stored volume; each slider move sends the value to the platform
 * IMessage service, writes it to MainSettings and shows it scaled to a whole number, so a value of
 * 1 shows 10.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace Receiving.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorVolume : PopupPage
    {
        public ErrorVolume()
        {
            InitializeComponent();

            MainSettings.Load(out var err);
            // The error from Load is not checked, so the slider shows whatever MainSettings.Volume
            // holds after the call.
            Volume.Value = MainSettings.Volume;
        }

        private void Volume_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            DependencyService.Get<IMessage>().SetVolume(e.NewValue);

            MainSettings.Load(out var err);
            MainSettings.Volume = e.NewValue;
            // Rounds, so 0.3 held as 0.29999 shows 3.
            int vol = (int)System.Math.Round(MainSettings.Volume * 10);
            VolumeValue.Text = vol.ToString();
            // The error from Save is not checked either.
            MainSettings.Save(out err);

            DependencyService.Get<IMessage>().SetVolume(e.NewValue);
        }
    }
}
