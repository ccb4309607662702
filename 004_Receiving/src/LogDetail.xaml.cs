/*
 * Modal page that shows the text passed to its constructor and closes itself when the back button
 * is pressed.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogDetail : ContentPage
    {
        public LogDetail(string TextToShow)
        {
            InitializeComponent();

            DetailText.Text = TextToShow;

        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();

            // Returning true marks the press as handled, so the default back navigation doesn't
            // also run.
            return true;
        }
    }
}
