/*
 * Replaces the Android renderer for every Xamarin.Forms Entry in the app, so each one opens the
 * numeric keyboard and accepts a sign and a decimal point.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Entry = Xamarin.Forms.Entry;
[assembly: ExportRendererAttribute(typeof(Entry), typeof(ModalNavigation.Droid.ExportRenderer))]
namespace ModalNavigation.Droid
{
    public class ExportRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Set after the base call so it takes the place of the input type the base renderer
            // applies.
            Control.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.NumberFlagDecimal;
        }
    }
}
