/*
 * Content page base that adds a settable NavigationPageName string.
 */
using Xamarin.Forms;

namespace Receiving.Pages
{
	public class BaseContentPage : ContentPage
	{
		public string NavigationPageName
		{
			get; set;
		}
	}
}
