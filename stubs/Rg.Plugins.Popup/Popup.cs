// Stand-in for the Rg.Plugins.Popup library (not served here): popup pages shown over the current
// page, kept on a stack until popped; pushing and popping raise appearing and disappearing as the
// library's Android platform does. Only the members the app calls.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Holds what the XAML sets; there is no screen to animate.
    /// </summary>
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public object Animation { get; set; }

        protected virtual Task OnAppearingAnimationEnd()
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnDisappearingAnimationBegin()
        {
            return Task.FromResult(0);
        }

        internal Task SendAppearingAnimationEnd()
        {
            return OnAppearingAnimationEnd();
        }

        internal Task SendDisappearingAnimationBegin()
        {
            return OnDisappearingAnimationBegin();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack
        {
            get { return popupStack; }
        }

        /// <summary>
        /// The popup is parented to the main page and navigates through the page on top, so its
        /// Navigation reaches the app's pages.
        /// </summary>
        public static async Task PushAsync(PopupPage page, bool animate = true)
        {
            Page main = Application.Current.MainPage;
            page.Parent = main;
            page.NavigationProxy.Inner = (main.Navigation.ModalStack.LastOrDefault() ?? main).Navigation;
            popupStack.Add(page);
            page.SendAppearing();
            await page.SendAppearingAnimationEnd();
        }

        public static async Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
            {
                return;
            }
            PopupPage page = popupStack[popupStack.Count - 1];
            await page.SendDisappearingAnimationBegin();
            popupStack.Remove(page);
            page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.PopAsync(animate);
        }
    }
}
