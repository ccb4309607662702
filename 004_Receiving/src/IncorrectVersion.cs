/*
 * A page with a message naming the running app's version and one Update button; both the version
 * text and the download go through the platform's IMessage service.
 */
using Xamarin.Forms;

namespace Receiving
{
    /// <summary>
    /// Shown when the refreshed master was made for another version of the app; offers the
    /// update.
    /// </summary>
    public class IncorrectVersion : ContentPage
    {
        public IncorrectVersion()
        {
            Title = "Incorrect Version";
            var update = new Button { Text = "Update", FontSize = 24 };
            update.Clicked += (s, e) => DependencyService.Get<IMessage>().StartDownload();
            Content = new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        // GetVersion is read once, when the page is built, so the text stays fixed
                        // while the page is shown.
                        Text = "The master data does not match version " + DependencyService.Get<IMessage>().GetVersion() + " of this app. Update the app, then refresh the master again.",
                        FontSize = 22,
                        TextColor = Color.Black
                    },
                    update
                }
            };
        }
    }
}
