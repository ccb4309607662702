/*
 * Code-behind for a Xamarin.Forms content page defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageMenu : ContentPage
    {
        public ImageMenu()
        {
            // Builds the XAML-declared page content; named elements exist only afterwards.
            InitializeComponent();
        }
    }
}
