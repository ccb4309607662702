/*
 * Button that takes its font size from the MainButtonFont resource and places its image 10 units
 * left of the text.
 */
using Xamarin.Forms;

namespace Receiving.Controls
{
    public class MenuButton : Button
    {
        public MenuButton()
        {
            FontSize = (double)Application.Current.Resources["MainButtonFont"];
            ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left,10);
        }
    }
}
