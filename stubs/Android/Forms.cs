// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsApplicationActivity, renderers),
// here a headless platform for Xamarin.Forms on the launcher's main-thread queue, and for the
// Android sides of Xamarin.Essentials, AsNum.XFControls and Plugin.SimpleAudioPlayer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object alerts = new object();

        public static global::Android.Content.Context Context { get; private set; }

        // Installs the platform: services, device info, system resources, and the dialogs for
        // alerts and action sheets.
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.ScreenInfo();
            // The idiom is always Phone in this stub, whereas Xamarin.Forms on Android picks Phone
            // or Tablet from the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, a) =>
            {
                var buttons = new[] { (a.Accept, true), (a.Cancel, false) }.Where(b => b.Item1 != null);
                AndroidHost.ShowDialog(a.Title, a.Message, buttons.Select(b => (b.Item1, (Action)(() => a.SetResult(b.Item2)))), () => a.SetResult(false));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(alerts, Page.ActionSheetSignalName, (page, a) =>
            {
                var texts = new[] { a.Destruction }.Concat(a.Buttons).Append(a.Cancel).Where(t => t != null);
                AndroidHost.ShowDialog(a.Title, null, texts.Select(t => (t, (Action)(() => a.SetResult(t)))), () => a.SetResult(a.Cancel));
            });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        // Shows the application's main page, and follows its navigation to send appearing and
        // disappearing as Android's platform does.
        protected void LoadApplication(Application application)
        {
            application.PageAppearing += (s, page) => page.IsPlatformEnabled = true;
            application.ModalPushed += (s, e) =>
            {
                IReadOnlyList<Page> modals = application.NavigationProxy.ModalStack;
                (modals.Count > 1 ? modals[modals.Count - 2] : application.MainPage).SendDisappearing();
                Show(e.Modal);
            };
            application.ModalPopped += (s, e) =>
            {
                e.Modal.SendDisappearing();
                (application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage).SendAppearing();
            };
            Show(application.MainPage);
            application.SendStart();
        }

        static void Show(Page page)
        {
            if (page is NavigationPage navigation)
            {
                navigation.Pushed -= OnPushed;
                navigation.Pushed += OnPushed;
                navigation.Popped -= OnPopped;
                navigation.Popped += OnPopped;
            }
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        static void OnPushed(object sender, NavigationEventArgs e)
        {
            IReadOnlyList<Page> stack = ((NavigationPage)sender).Navigation.NavigationStack;
            stack[stack.Count - 2].SendDisappearing();
            e.Page.SendAppearing();
        }

        static void OnPopped(object sender, NavigationEventArgs e)
        {
            e.Page.SendDisappearing();
            ((NavigationPage)sender).CurrentPage.SendAppearing();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class EntryRenderer
    {
        public global::Android.Widget.EditText Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null && e.NewElement != null)
            {
                Control = new global::Android.Widget.EditText();
            }
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        static readonly double[] Sizes = { 14, 10, 12, 16, 22, 14, 19, 24, 16, 12 };
        public bool IsInvokeRequired => AndroidHost.IsInvokeRequired;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms on Android reads the theme from the
        /// system's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => AndroidHost.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => AndroidHost.StartTimer(interval, callback);

        public Ticker CreateTicker() => new QueueTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => Sizes[(int)size];

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws in this stub, whereas Xamarin.Forms on Android returns a store backed by the
        /// app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage here");

        /// <summary>
        /// Prints the address instead of starting a view intent for it, as Xamarin.Forms on Android
        /// does.
        /// </summary>
        public void OpenUriAction(Uri uri) => AndroidHost.Print("[open] " + uri);

        public void QuitApplication() => AndroidHost.End();

        /// <summary>
        /// Always a zero size in this stub, whereas on Android the native view is measured against
        /// the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    // Animation frames every 16 ms on the main thread while the ticker is on.
    sealed class QueueTicker : Ticker
    {
        int generation;

        protected override void EnableTimer()
        {
            int current = ++generation;
            AndroidHost.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (current == generation)
                {
                    SendSignals();
                }
                return current == generation;
            });
        }

        protected override void DisableTimer() => generation++;
    }

    sealed class ScreenInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes and a scale of 1 in this stub, whereas on Android these come from the
        /// display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(480, 800);
        public override Size ScaledScreenSize => new Size(480, 800);
        public override double ScalingFactor => 1;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary in this stub, whereas Xamarin.Forms on Android fills it with the
        /// device styles such as the body and title text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing in this stub, whereas Xamarin.Essentials keeps the activity here for its
        /// later calls.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
        }

        /// <summary>
        /// Ignored in this stub, whereas Xamarin.Essentials completes its pending permission
        /// requests from these results.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public static class DeviceInfo
    {
        public static string Model => DeviceState.Model;
    }
}

namespace AsNum.XFControls.Droid
{
    public static class AsNumAssemblyHelper
    {
        // Only makes the linker keep the assembly; nothing to do here.
        public static void HoldAssembly()
        {
        }
    }
}

namespace Plugin.SimpleAudioPlayer.Abstractions
{
    public interface ISimpleAudioPlayer
    {
        double Volume { get; set; }
        bool Load(string fileName);
        void Play();
    }
}

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        // A new player, at its own volume, each time the device boots.
        public static Abstractions.ISimpleAudioPlayer Current { get; internal set; }
    }

    // Plays a sound from the app's Assets folder; the speaker is a line on the screen.
    sealed class AssetPlayer : Abstractions.ISimpleAudioPlayer
    {
        string name;

        public double Volume { get; set; } = 0.5;

        public bool Load(string fileName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            name = File.Exists(path) && File.ReadAllBytes(path).Length > 0 ? fileName : null;
            return name != null;
        }

        public void Play()
        {
            if (name != null)
            {
                AndroidHost.Print("[sound] " + name + " " + Math.Clamp(Volume, 0, 1).ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
