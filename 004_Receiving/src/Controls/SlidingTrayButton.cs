/*
 * Button that opens a given page as a modal inside a new NavigationPage. It turns itself off for
 * 500 ms after a tap so quick repeat taps can't push twice. Failures are logged through
 * DALLocal.Log.
 */
using System;
using Xamarin.Forms;

namespace Receiving.Controls
{
    public class SlidingTrayButton : Button
    {
        public SlidingTrayButton(ContentPage mainPage, string title, string image = null)
        {
            Text = title;

            FontSize = (double)Application.Current.Resources["MainButtonFont"];
            ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left,10);
            if (image != null)
            {
                // The string path is turned into a FileImageSource by that type's conversion from
                // string.
                Image = (FileImageSource)image;
            }

            Command = new Command(async () =>
            {
                // A new NavigationPage is built around the same mainPage instance on every tap.
                var nav = new NavigationPage(mainPage);
                try
                {
                    DisableButton();
                    await Navigation.PushModalAsync(nav);
                }
                catch (Exception ex)
                {
                    await DALLocal.Log("Error Error with Sliding Tray Button " + ex.Message, ex.StackTrace);
                }
            });
        }

        void DisableButton()
        {
            IsEnabled = false;
            Device.StartTimer(TimeSpan.FromMilliseconds(500), ReEnable);
        }

        bool ReEnable()
        {
            IsEnabled = true;
            // Returning false stops the timer, so the button is turned back on only once.
            return false;
        }
    }
}
