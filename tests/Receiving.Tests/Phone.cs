using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.Runtime;
using ModalNavigation.Droid;
using Receiving.Pages;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Receiving.Tests
{
    /// <summary>
    /// The app on the device stand-in, driven as the launcher's commands drive it, and the back
    /// office stand-in on 127.0.0.1, one of each for the whole run.
    /// </summary>
    static class Phone
    {
        public static readonly string Folder = Temp("device");
        public static readonly string BackOffice = Temp("backoffice");
        public static readonly int Port = FreePort();
        public static readonly string Url = "http://127.0.0.1:" + Port + "/ScannerWebService.asmx";
        public const string Company = "Demo Market Co";
        public const string CompanyId = "3f6b2c8e-1d4a-4e7b-9c2f-5a8d1e3b7c41";
        static readonly (FieldInfo, object)[] Fresh = new[] { typeof(ScannerClass), typeof(ScanPage) }
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            .Select(f => (f, f.GetValue(null))).ToArray();

        static Phone()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "backoffice.json"), Path.Combine(BackOffice, "backoffice.json"));
            ScannerWebService.Program.Start(Port, BackOffice);
            Environment.SetEnvironmentVariable("RECEIVING_DEVICE_DIR", Folder);
        }

        static string Temp(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "receiving-tests-" + Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(path);
            return path;
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the app on the device folder, as the launcher does.
        /// </summary>
        public static void Start(string model = "RS30")
        {
            Environment.SetEnvironmentVariable("RECEIVING_DEVICE_MODEL", model);
            AndroidHost.Start();
        }

        /// <summary>
        /// Quits and starts again as a new process: the statics of the scanner and of the scan page
        /// get back the values they had before the first start.
        /// </summary>
        public static void Restart(string model = "RS30")
        {
            Do("quit");
            foreach (var (field, value) in Fresh)
            {
                field.SetValue(null, value);
            }
            Start(model);
        }

        public static string Screen => string.Join("\n", AndroidHost.Screen());

        public static void Do(string command) => AndroidHost.Do(command);

        /// <summary>
        /// Taps the first line holding the text, once it is enabled.
        /// </summary>
        public static void Tap(string text)
        {
            AndroidHost.RunUntil(() => AndroidHost.Screen().Any(l => l.Contains(text, StringComparison.OrdinalIgnoreCase) && !l.Contains(", disabled]")), TimeSpan.FromSeconds(5));
            Do("tap " + text);
        }

        public static void Back() => Do("back");

        /// <summary>
        /// Presses back until the menu shows.
        /// </summary>
        public static void BackToMenu()
        {
            for (int i = 0; i < 6 && !Screen.StartsWith("== Menu =="); i++)
            {
                Back();
            }
        }

        /// <summary>
        /// Types into the first entry at or below the line holding the text (a prompt, or an entry's
        /// placeholder or value).
        /// </summary>
        public static void Type(string text, string value) =>
            Do("type " + Array.FindIndex(AndroidHost.Screen(), Line(text), l => l.Contains("[entry")) + " " + value);

        public static void Pick(string text, int index) => Do("pick " + Line(text) + " " + index);

        /// <summary>
        /// Picks the item with the given text in the picker whose line holds the picker's title.
        /// </summary>
        public static void Choose(string picker, string item)
        {
            string line = AndroidHost.Screen()[Line(picker)];
            string items = line.Substring(line.IndexOf('{') + 1).TrimEnd('}');
            string choice = items.Split(" | ").First(i => i.Substring(i.IndexOf(' ') + 1) == item);
            Pick(picker, int.Parse(choice.Substring(0, choice.IndexOf(' '))));
        }

        /// <summary>
        /// Signs on in Settings, chooses the sample company and store, and refreshes the master,
        /// unless that was done already.
        /// </summary>
        public static void Ready(string model = "RS30")
        {
            Start(model);
            MainSettings.WebServiceUrl = Url;
            MainSettings.AllScans = false;
            MainSettings.Save(out string error);
            if (MainSettings.selectedStore?.Name == "Main Street" && MasterDAL.GetVersion(out error) == 1.5m)
            {
                return;
            }
            Tap("Settings");
            Type("(User)", "demo");
            Type("(Password)", "demo");
            Tap("Sign On");
            Shows(Company);
            Choose("Company:", Company);
            Shows("Main Street");
            Choose("Store:", "Main Street");
            Back();
            Tap("Refresh Master");
            Shows("[button] Ok");
            Tap("[button] Ok");
        }

        /// <summary>
        /// Taps the first line holding the text in the list row of the line holding the anchor, or
        /// below the anchor outside lists.
        /// </summary>
        public static void TapAfter(string anchor, string text)
        {
            string[] screen = AndroidHost.Screen();
            int line = Line(anchor);
            int row = Array.FindLastIndex(screen, line, l => l.Contains("[row]"));
            Do("tap " + Array.FindIndex(screen, row < 0 ? line : row, l => l.Contains(text, StringComparison.OrdinalIgnoreCase)));
        }

        public static int Line(string text)
        {
            int index = Array.FindIndex(AndroidHost.Screen(), l => l.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (index < 1)
            {
                throw new InvalidOperationException("No line with " + text + " in\n" + Screen);
            }
            return index;
        }

        /// <summary>
        /// Runs the app until the screen shows the text; false after the timeout.
        /// </summary>
        public static bool Shows(string text, int seconds = 20) =>
            AndroidHost.RunUntil(() => Screen.Contains(text, StringComparison.OrdinalIgnoreCase), TimeSpan.FromSeconds(seconds));

        public static bool Printed(string text) => AndroidHost.Output.Any(l => l.Contains(text));

        /// <summary>
        /// The newest file the back office received whose name holds the text.
        /// </summary>
        public static string Received(string text) =>
            Directory.GetFiles(Path.Combine(BackOffice, "Received")).Where(f => f.Contains(text)).OrderBy(f => f).Last();
    }
}
