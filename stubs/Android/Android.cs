// Stand-in for Mono.Android, the bindings of the Android framework (with the support library's
// dialog fragment and java.*): only what the app's Droid files call, working on the device folder
// (Device.cs) and shown on the launcher's text screen (Host.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; }
        public Window Window { get; } = new Window();
        /// <summary>
        /// Always null here, while Android gives the view that currently holds the focus.
        /// </summary>
        public virtual View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// Always reports the event as handled without passing it to any view, unlike Android,
        /// which dispatches it down to the window's views.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) => true;

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        internal void Create() => OnCreate(null);

        internal void Destroy() => OnDestroy();
    }

    public class Dialog : IDialogInterface
    {
        internal string Title;
        public Window Window { get; } = new Window();

        public void SetTitle(string title) => Title = title;
    }

    // Shown on the text screen over everything until one of its buttons is tapped.
    public class AlertDialog : Dialog
    {
        string message;
        readonly List<(string, Action)> buttons = new List<(string, Action)>();

        public void SetMessage(string message) => this.message = message;

        public void SetButton(string text, EventHandler handler) => buttons.Insert(0, (text, () => handler(this, EventArgs.Empty)));

        public void SetButton2(string text, EventHandler handler) => buttons.Add((text, () => handler(this, EventArgs.Empty)));

        public void Show() => AndroidHost.ShowDialog(Title, message, buttons, null);

        public class Builder
        {
            /// <summary>
            /// The context is dropped here; Android's builder keeps it for the dialog it creates.
            /// </summary>
            public Builder(Context context)
            {
            }

            public AlertDialog Create() => new AlertDialog();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";

        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => (string)PackageManager.Manifest.Attribute("package");

        public object GetSystemService(string name) => name == ConnectivityService ? new Android.Net.ConnectivityManager()
            : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : (object)null;

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            AndroidHost.Receivers.Add((receiver, filter));
            // Always null, where Android returns the current sticky intent that matches the
            // filter, if there is one.
            return null;
        }

        // Unlike Android's, a receiver that is not registered is no error.
        public void UnregisterReceiver(BroadcastReceiver receiver) => AndroidHost.Receivers.RemoveAll(r => r.Receiver == receiver);

        // The live scanner SDK hears the app's broadcasts, as do the registered receivers.
        public void SendBroadcast(Intent intent)
        {
            DeviceState.Receive(intent);
            AndroidHost.Broadcast(intent);
        }

        /// <summary>
        /// Prints the intent's action, data and type instead of starting an activity as Android
        /// does.
        /// </summary>
        public void StartActivity(Intent intent) => AndroidHost.Print("[activity] " + intent.Action + " " + intent.Data + " " + intent.Type);

        public void StartActivity(Type type) => AndroidHost.StartActivity(type);
    }

    public class ContentResolver
    {
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter
    {
        internal readonly List<string> Actions = new List<string>();

        public void AddAction(string action) => Actions.Add(action);
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        internal Android.Net.Uri Data;
        internal string Type;
        internal ActivityFlags Flags;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public string GetStringExtra(string name) => Extras.GetString(name);

        public byte[] GetByteArrayExtra(string name) => Extras.Get(name) as byte[];

        public int GetIntExtra(string name, int defaultValue) => Extras.Get(name) as int? ?? defaultValue;

        public sbyte GetByteExtra(string name, sbyte defaultValue) => Extras.Get(name) as sbyte? ?? defaultValue;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            foreach (var pair in extras.Values)
            {
                Extras.Values[pair.Key] = pair.Value;
            }
            return this;
        }

        internal Intent Put(string name, object value)
        {
            Extras.Values[name] = value;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    // Knows the one installed package: the app, from the AndroidManifest.xml it ships.
    public class PackageManager
    {
        internal XElement Manifest => XElement.Load(Directory.GetFiles(AppContext.BaseDirectory, "AndroidManifest.xml", SearchOption.AllDirectories)[0]);

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            XElement manifest = Manifest;
            if ((string)manifest.Attribute("package") != packageName)
            {
                // Android throws PackageManager.NameNotFoundException for a package that is not
                // installed, not ArgumentException; the flags are ignored here.
                throw new ArgumentException("Package not installed: " + packageName);
            }
            return new PackageInfo
            {
                VersionName = (string)manifest.Attribute(Resources.Android + "versionName"),
                VersionCode = (int?)manifest.Attribute(Resources.Android + "versionCode") ?? 0
            };
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined,
        Portrait,
        Landscape
    }

    public class Configuration
    {
        public Orientation Orientation { get; set; }
    }

    // The app's resources: its Resource class (aapt's R) numbers them, the files under Resources
    // in the app's folder hold the layouts and strings.
    public class Resources
    {
        internal static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        public string GetString(int id)
        {
            XElement strings = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml"));
            // An id with no matching string makes First throw InvalidOperationException, where
            // Android throws Resources.NotFoundException.
            return strings.Elements("string").First(s => (string)s.Attribute("name") == Name("String", id)).Value;
        }

        internal static string Name(string kind, int id) => Kind(kind).GetFields().First(f => f.IsLiteral && (int)f.GetRawConstantValue() == id).Name;

        internal static int Id(string kind, string name) => (int)Kind(kind).GetField(name).GetRawConstantValue();

        static Type Kind(string kind) => AndroidHost.AppAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == kind && t.DeclaringType?.Name == "Resource");
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void PutBoolean(string key, bool value) => Values[key] = value;

        public void PutString(string key, string value) => Values[key] = value;

        public string GetString(string key) => Get(key) as string;

        public int GetInt(string key) => Get(key) as int? ?? 0;

        internal object Get(string key) => Values.TryGetValue(key, out object value) ? value : null;
    }

    public static class Build
    {
        public static string Manufacturer => DeviceState.Manufacturer;
        public static string Model => DeviceState.Model;

        public static class VERSION
        {
            /// <summary>
            /// Fixed at 25 whatever the device, while Android reports the running system's API
            /// level.
            /// </summary>
            public static int SdkInt => 25;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        // Killing the app's own process ends the app.
        public static void KillProcess(int pid)
        {
            // Only the app's own pid does anything here; any other pid is ignored.
            if (pid == MyPid())
            {
                AndroidHost.End();
            }
        }
    }

    // The device's storage, all in the device folder.
    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";

        public static Java.IO.File ExternalStorageDirectory => GetExternalStoragePublicDirectory("sdcard");
        public static Java.IO.File DataDirectory => GetExternalStoragePublicDirectory("data");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(DeviceState.Dir, type));
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Views
{
    public class MotionEvent
    {
    }

    public class View
    {
        internal readonly List<View> Children = new List<View>();
        public int Id { get; set; }
        /// <summary>
        /// Always null, unlike Android, which gives a token once the view is attached to a window.
        /// </summary>
        public object WindowToken => null;

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        // Views are never on the text screen, so none can take the focus.
        public bool RequestFocus() => false;
    }

    public class ViewGroup : View
    {
    }

    // Builds views from the app's layout XML; android:id names give the ids of its Resource.Id.
    public class LayoutInflater
    {
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Build(XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", Resources.Name("Layout", resource) + ".xml")));
            if (root == null || !attachToRoot)
            {
                return view;
            }
            root.Children.Add(view);
            return root;
        }

        static View Build(XElement element)
        {
            string kind = element.Name.LocalName;
            // Only EditText, Button and TextView get their own classes; every other element,
            // layouts included, becomes a plain ViewGroup that keeps nothing of its attributes but
            // the id.
            View view = kind == "EditText" ? new EditText() : kind == "Button" ? new Button() : kind == "TextView" ? new TextView() : new ViewGroup();
            string id = (string)element.Attribute(Resources.Android + "id");
            string text = (string)element.Attribute(Resources.Android + "text") ?? "";
            if (id != null)
            {
                view.Id = Resources.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            if (view is TextView textView)
            {
                textView.Text = text.StartsWith("@string/") ? new Resources().GetString(Resources.Id("String", text.Substring(8))) : text;
            }
            view.Children.AddRange(element.Elements().Select(Build));
            return view;
        }
    }

    public enum SoftInput
    {
        AlwaysVisible = 5
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public class WindowManagerLayoutParams
    {
        public SoftInput SoftInputMode { get; set; }
    }

    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;

        /// <summary>
        /// Accepts every feature and changes nothing, where Android's answer depends on the feature
        /// and on when it is asked.
        /// </summary>
        public bool RequestFeature(WindowFeatures feature) => true;
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager
    {
        // The text screen has no soft keyboard to hide.
        public bool HideSoftInputFromWindow(object windowToken, int flags) => false;
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public class Toast
    {
        string text;

        /// <summary>
        /// The context and duration are ignored, and Show prints the text instead of putting it on
        /// screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => AndroidHost.Print("[toast] " + text);
    }

    public class TextView : View
    {
        public string Text { get; set; }
        public string Error { get; set; }
    }

    public class EditText : TextView
    {
        public Android.Text.InputTypes InputType { get; set; }
    }

    public class Button : TextView
    {
        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000
    }
}

namespace Android.Text.Method
{
    // The Droid files import this namespace and use nothing from it.
    internal static class Imported
    {
    }
}

namespace Android.Graphics
{
    // The Droid files import this namespace and use nothing from it.
    internal static class Imported
    {
    }
}

namespace Android.Net
{
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => DeviceState.Connected ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        public bool IsConnected => DeviceState.Connected;
    }

    public sealed class Uri
    {
        string uri;

        public static Uri FromFile(Java.IO.File file) => new Uri { uri = "file://" + file };

        public override string ToString() => uri;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The Android id is made once per device and kept in its folder.
            public static string GetString(ContentResolver resolver, string name)
            {
                string path = Path.Combine(DeviceState.Dir, AndroidId);
                if (name == AndroidId && !File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
                }
                // Only android_id has a value here; every other name gives null.
                return name == AndroidId ? File.ReadAllText(path).Trim() : null;
            }
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatDialogFragment
    {
        Dialog dialog;
        public Dialog Dialog => dialog ?? (dialog = new Dialog());
        public Activity Activity => AndroidHost.TopActivity;
        public Context Context => Activity;
        public Resources Resources { get; } = new Resources();

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        /// <summary>
        /// Calls OnDismiss at once without closing any dialog, unlike Android, where dismissing
        /// removes the fragment and its dialog first.
        /// </summary>
        public void Dismiss() => OnDismiss(Dialog);
    }
}

namespace Java.IO
{
    public class File
    {
        readonly string path;

        public File(string pathname)
        {
            path = pathname;
        }

        public File(File parent, string child) : this(Path.Combine(parent.path, child))
        {
        }

        public override string ToString() => path;
    }

    public class Writer : IDisposable
    {
        internal readonly TextWriter Inner;

        internal Writer(TextWriter inner)
        {
            Inner = inner;
        }

        public void Write(string text) => Inner.Write(text);

        public void Flush() => Inner.Flush();

        public void Dispose() => Inner.Dispose();
    }

    public class OutputStreamWriter : Writer
    {
        /// <summary>
        /// The writer leaves the stream open when disposed, unlike Java's OutputStreamWriter, whose
        /// close also closes the stream.
        /// </summary>
        public OutputStreamWriter(Stream stream) : base(new StreamWriter(stream, new System.Text.UTF8Encoding(false), 1024, true))
        {
        }
    }

    public class BufferedWriter : Writer
    {
        /// <summary>
        /// Shares the given writer's TextWriter instead of adding a buffer of its own, so disposing
        /// either one disposes both.
        /// </summary>
        public BufferedWriter(Writer writer) : base(writer.Inner)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class UUID
    {
        Guid guid;

        public static UUID FromString(string name) => new UUID { guid = Guid.Parse(name) };

        public override string ToString() => guid.ToString();
    }
}

namespace Java.Lang
{
    public sealed class Class
    {
        // Only the Droid files' unused reflection call needs this to compile.
        public Reflect.Method GetMethod(string name, Class[] parameterTypes) => throw new NotSupportedException(name);
    }

    public sealed class Integer
    {
        public static Class Type { get; } = new Class();

        /// <summary>
        /// The value is ignored; the Integer holds nothing.
        /// </summary>
        public static Integer ValueOf(int value) => new Integer();
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method
    {
        /// <summary>
        /// Always throws, unlike Java's Method.invoke, which calls the method.
        /// </summary>
        public object Invoke(object obj, params object[] args) => throw new NotSupportedException();
    }
}
