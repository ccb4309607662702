/*
 * Starts the Android host for the Xamarin.Forms app and sets up the platform pieces it needs.
 * Startup initialises the Essentials and Forms layers, loads saved settings, turns the scanner
 * off, and configures sounds through the IMessage dependency service before the shared App is
 * loaded. Touch dispatch and the CurrentFocus override work as a pair: a flag is set only while a
 * touch is dispatched. Rotation events lock phones to portrait and tablets to landscape. Static
 * helpers show an alert dialog and build a capitalised device name from the build manufacturer and
 * model.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AsNum.XFControls.Droid;
using System;
using Android.Widget;
using ModalNavigation.Droid;
using Xamarin.Essentials;
using Xamarin.Forms;

using Application = Android.App.Application;

namespace Receiving.Droid
{
    /// <summary>
    /// ConfigurationChanges for ScreenSize and Orientation means a rotation calls
    /// OnConfigurationChanged instead of recreating the activity, which is where the orientation
    /// lock below is applied.
    /// </summary>
    [Activity(Label = "Receiving.Droid", Icon = "@drawable/splash", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// True only while base.DispatchTouchEvent runs; CurrentFocus reads it.
        /// </summary>
        bool _lieAboutCurrentFocus;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Essentials is initialised first and Forms second; DependencyService lookups and
            // LoadApplication below only work after Forms.Init has run.
            Xamarin.Essentials.Platform.Init(this, bundle);


            // Had to add AsNumAssemblyHelper, so it wouldnt clear out XFControls
            AsNumAssemblyHelper.HoldAssembly();
            Xamarin.Forms.Forms.Init(this, bundle);

            string txt;
            // Settings are loaded before MainSettings.Volume and MainSettings.BeepType are read a
            // few lines down.
            MainSettings.Load(out txt);

            ScannerClass.ScannerState = ScannerClass.ScannerStateType.Off;
            // LoadSounds has to come before SetVolume, because it assigns the player that
            // SetVolume changes.
            DependencyService.Get<IMessage>().LoadSounds();
            DependencyService.Get<IMessage>().SetVolume(MainSettings.Volume);
            DependencyService.Get<IMessage>().UpdateScannerSound(MainSettings.BeepType);
            GetDeviceName();
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Permission results go to Essentials first so its pending permission requests can
            // complete, then to the base activity.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The scanner is stopped after the base teardown has run.
            ScannerClass.StopScan();
        }

        // To Fix Editor Focus
        // https://github.com/xamarin/Xamarin.Forms/issues/4428
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Any focus lookup made during this dispatch sees no focused view; the flag is cleared
            // afterwards so other callers get the real one.
            _lieAboutCurrentFocus = true;
            var result = base.DispatchTouchEvent(ev);
            _lieAboutCurrentFocus = false;
            return result;
        }

        public override Android.Views.View CurrentFocus
        {
            get
            {
                // While the flag is set the getter returns null; otherwise it returns the view
                // that really has focus.
                if (_lieAboutCurrentFocus)
                {
                    return _lieAboutCurrentFocus ? null : base.CurrentFocus;
                }

                return base.CurrentFocus;
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // The lock depends only on the idiom, not on the new orientation. A phone always
            // requests portrait and a tablet always requests landscape. Other idioms, and
            // orientations that are neither landscape nor portrait, leave RequestedOrientation
            // unchanged.
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        LockRotation(global::Android.Widget.Orientation.Vertical);
                        break;
                    case TargetIdiom.Tablet:
                        LockRotation(global::Android.Widget.Orientation.Horizontal);
                        break;
                }
            }
            else if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        LockRotation(global::Android.Widget.Orientation.Vertical);
                        break;
                    case TargetIdiom.Tablet:
                        LockRotation(global::Android.Widget.Orientation.Horizontal);
                        break;
                }
            }
        }

        /// <summary>locks the device to the given orientation</summary>
        void LockRotation(global::Android.Widget.Orientation orientation)
        {
            // Vertical maps to Portrait and Horizontal maps to Landscape; any other value requests
            // nothing.
            switch (orientation)
            {
                case global::Android.Widget.Orientation.Vertical:
                    RequestedOrientation = ScreenOrientation.Portrait;
                    break;
                case global::Android.Widget.Orientation.Horizontal:
                    RequestedOrientation = ScreenOrientation.Landscape;
                    break;
            }
        }

        /// <summary>
        /// Shows an error in an alert over the given activity.
        /// </summary>
        public static void ShowError(string title, string message, Activity activity)
        {
            // The dialog belongs to the given activity; the OK button has an empty handler, so
            // pressing it only closes the dialog.
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(activity).Create();
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetButton("OK", (c, ev) => { });
            alert.Show();
        }

        #region Get Device name
        /// <summary>
        /// Returns a name for the device GET
        /// https://stackoverflow.com/questions/1995439/how-to-get-android-device-name?rq=1
        /// </summary>
        public static string GetDeviceName()
        {
            string manufacturer = Android.OS.Build.Manufacturer;
            string model = Android.OS.Build.Model;
            // The comparison is ordinal and case-sensitive: manufacturer "abc" with model "abc x1"
            // gives "Abc X1", while model "Z2" gives "Abc Z2".
            if (model.StartsWith(manufacturer, StringComparison.Ordinal))
            {
                return Capitalize(model);
            }

            if (manufacturer.Equals("htc", StringComparison.OrdinalIgnoreCase))
            {
                // The one manufacturer matched here case-insensitively is written fully in upper
                // case, using a fixed English culture so the device locale cannot change the
                // result.
                manufacturer = manufacturer.ToUpper(System.Globalization.CultureInfo.CreateSpecificCulture("en"));
            }

            // cipherlab/cipherlab
            // htc HTC
            return Capitalize(manufacturer) + " " + model;
        }

        static string Capitalize(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // Upper-cases the first letter of each word: "galaxy s9" becomes "Galaxy S9". A
            // leading non-letter keeps the flag set, so "9abc" becomes "9Abc".
            var arr = str.ToCharArray();
            var capitalizeNext = true;
            var retStr = "";
            foreach (var c in arr)
            {
                if (capitalizeNext && char.IsLetter(c))
                {
                    retStr += char.ToUpper(c);
                    capitalizeNext = false;
                    continue;
                }

                capitalizeNext |= char.IsWhiteSpace(c);
                retStr += c;
            }

            return retStr;
        }

        #endregion
    }
}
