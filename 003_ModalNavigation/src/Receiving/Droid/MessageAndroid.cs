/*
 * Implements IMessage for Android and registers it with the Xamarin.Forms dependency service, so
 * DependencyService.Get<IMessage>() resolves to this class. Scanner calls are forwarded to the
 * static ScannerClass. Settings are saved to and read from one text file in the public Documents
 * directory. The class also shows toasts, plays an error sound through SimpleAudioPlayer, checks
 * connectivity, hides the keyboard, downloads and installs an APK, and reports version details.
 * Static fields hold scanner-related state that outlives any single instance.
 */
using System;
using System.Net;
using Android.App;
using Android.Content;
using Android.Widget;
using Receiving;
using Receiving.Droid;
using System.IO;
using Android.Net;
using Com.Cipherlab.Barcode;
using ModalNavigation.Droid;
using Xamarin.Essentials;
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms;
using System.ComponentModel;

using Application = Android.App.Application;
[assembly: Xamarin.Forms.Dependency(typeof(Receiving.Droid.MessageAndroid))]

namespace Receiving.Droid
{
    /// <summary>
    /// Message andriod.
    /// 
    /// WouldBeScanning is the desire for it to be scanning.
    /// </summary>
    public class MessageAndroid : IMessage
    {
        /// <summary>
        /// Shared SimpleAudioPlayer instance, set only by LoadSounds and used by SetVolume and
        /// PlayPain.
        /// </summary>
        private Plugin.SimpleAudioPlayer.Abstractions.ISimpleAudioPlayer player;
        private Plugin.SimpleAudioPlayer.Abstractions.ISimpleAudioPlayer clickSound;

        /// <summary>
        /// Static, so scanner state is shared by every instance the dependency service creates; the
        /// reader manager starts null.
        /// </summary>
        public static ReaderManager m_RM = null;
        public static bool WouldBeScanning = false;

        public static TextView Scan_Data;

        public static DataReceiver myDataReceiver;

        /// <summary>
        /// File name used by both WriteSettings and ReadSettings inside the public Documents
        /// directory.
        /// </summary>
        private const string settingsFilename = "settings.txt";

        public void Close_App()
        {
            // Ends the app's own process at once instead of finishing its activities.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        public string GetIdentifier()
        {
            // Returns the Secure.AndroidId setting, read through the content resolver of
            // Forms.Context.
            return Android.Provider.Settings.Secure.GetString(Forms.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        /// <summary>
        /// Sets the scanner state
        /// </summary>
        /// <param name="state">State.</param>
        public void SetScannerState(MainSettings.ScannerStateType state)
        {
            // The enum is converted by its numeric value, so MainSettings.ScannerStateType and
            // ScannerClass.ScannerStateType must keep matching underlying values.
            ScannerClass.SetScannerState((ScannerClass.ScannerStateType)state);
        }

        /// <summary>
        /// Write a particular string to the settings file
        /// </summary>
        /// <param name="value">Settings string.</param>
        public bool WriteSettings(string value)
        {
            try
            {
                string path = Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryDocuments).ToString();

                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Append is false, so every call replaces the whole file. WriteLine adds a line
                // terminator that ReadSettings returns as part of the text.
                using (StreamWriter writer = new StreamWriter(Path.Combine(path, settingsFilename), false))
                {
                    writer.WriteLine(value);
                }

                return true;
            }
            catch(Exception)
            {
                // Any exception, such as missing storage access, is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Read the settings file
        /// </summary>
        /// <param name="response">Response string.</param>
        public bool ReadSettings(out string response)
        {
            try
            {
                string path = Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryDocuments).ToString();

                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The second argument enables encoding detection from byte order marks; it does
                // not write anything.
                using (StreamReader writer = new StreamReader(Path.Combine(path, settingsFilename), true))
                {
                    response = writer.ReadToEnd();
                }

                return true;
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves response empty and returns false, so callers
                // cannot tell the two cases apart.
                response = "";
                return false;
            }
        }

        /// <summary>
        /// generate an Andriod Alert box
        /// </summary>
        /// <param name="message">Message.</param>
        public void LongAlert(string message)
        {
            // The toast uses the application context, so no activity reference is needed;
            // ShortAlert below differs only in duration.
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }

        /// <summary>
        /// generate an Andriod Alert box
        /// </summary>
        /// <param name="message">Message.</param>
        public void ShortAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }

        /// <summary>
        /// Create Sound Player for WAV
        /// </summary>
        public void LoadSounds()
        {
            // Loads error.wav into the shared player; SetVolume and PlayPain depend on this
            // running first.
            player = CrossSimpleAudioPlayer.Current;
            player.Load("error.wav");
        }

        public void SetVolume(double level)
        {
            player.Volume = level;
        }

        public void PlayPain()
        {
            player.Play();
        }

        /// <summary>
        /// Updates the Scanner Sound 
        /// </summary>
        /// <param name="beepType">Beep type.</param>
        public void UpdateScannerSound(int beepType)
        {
            ScannerClass.UpdateScannerSound(beepType);
        }

        public void PlayClick()
        {
        }

        public void SetWouldBeScanning(bool state)
        {
            // Records whether scanning is wanted, in a static field visible across instances.
            WouldBeScanning = state;
        }

        public void DisableScanner()
        {
        }

        public void EnableScanner()
        {
        }

        public bool InternetConnectionValid()
        {
            // Returns true only when an active network exists and reports itself connected; with
            // no active network the result is false.
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;

            return (networkInfo != null && networkInfo.IsConnected);
        }

        public void ResumeScanner()
        {
            ScannerClass.ResumeScanner();
        }

        public void SleepScanner()
        {
            ScannerClass.SleepScanner();
        }

        public void HideKeyboard()
        {
            // Forms.Context is cast to an Activity. Its CurrentFocus goes through the MainActivity
            // override, and with no focused view nothing is hidden.
            var activity = (Activity)Forms.Context;
            var inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
            var view = activity.CurrentFocus;
            if (view != null)
            {
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
            }
        }

        public void StopScan()
        {
        }

        public IntentFilter filter;

        public void StartDownload()
        {
            // Removes any earlier copy so the download writes a fresh file; File.Delete does not
            // throw when the file is absent.
            File.Delete(Android.OS.Environment.ExternalStorageDirectory + "/download/cmiutilities.apk");
            DownloadFile("https://downloads.example/installtest/cmiutilities.apk");
        }

        void DownloadFile(string m_uri)
        {
            var webClient = new WebClient();
            var uri = new System.Uri(m_uri);

            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);
            // The download runs asynchronously and this method returns at once; installation
            // happens only in the completion handler.
            webClient.DownloadFileAsync(uri, Android.OS.Environment.ExternalStorageDirectory + "/download/cmiutilities.apk");

            webClient.DownloadFileCompleted += ((object sender, AsyncCompletedEventArgs e) =>
            {
                // On an error or a cancellation a long toast is shown; a cancellation without an
                // error adds no text after the prefix. On success the package installer is opened
                // on the downloaded file.
                string returnvalue = e.Error?.Message;
                if (e.Error != null || e.Cancelled)
                {
                    LongAlert("Download failed. " + returnvalue);
                    return;
                }
                Android.Content.Intent installapp = new Android.Content.Intent(Android.Content.Intent.ActionView);
                Android.Net.Uri u1 = Android.Net.Uri.FromFile(new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/download/cmiutilities.apk"));
                installapp.SetDataAndType(u1, "application/vnd.android.package-archive");
                // NewTask is needed because the activity is started from the application context
                // rather than from an activity.
                installapp.AddFlags(Android.Content.ActivityFlags.NewTask);
                Application.Context.StartActivity(installapp);
            });
        }

        private static void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            int dataTotalLength1 = Convert.ToInt32(e.TotalBytesToReceive.ToString());
            int dataReceivedLength1 = Convert.ToInt32(e.BytesReceived.ToString());
            int percentage = Convert.ToInt32(e.ProgressPercentage.ToString());
        }

        public void InstallApk(string filename)
        {
            // Opens the package installer for the named file in the download folder without
            // checking that the file exists.
            Java.IO.File filePath = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/download/" + filename);

            Intent install = new Intent(Android.Content.Intent.ActionView);
            install.SetDataAndType(Android.Net.Uri.FromFile(filePath), "application/vnd.android.package-archive");
            install.AddFlags(Android.Content.ActivityFlags.NewTask);
            Application.Context.StartActivity(install);
        }

        public string GetVersion()
        {
            Android.Content.Context context = Android.App.Application.Context;

            // VersionName is the display string, while GetBuild below returns the integer
            // VersionCode from the same package info.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public int GetBuild()
        {
            Android.Content.Context context = Android.App.Application.Context;

            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
        }

        public static string sDataStr = "";
    }
}
