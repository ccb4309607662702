using Android.Runtime;
using Android.Views;
using Android.Widget;
using LocalDataAccess.Droid;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// The older data-collection parts that no screen opens: AddCategory over DAL's client
    /// database.
    /// </summary>
    public class OlderPartsTests
    {
        static void AddCategory(string name)
        {
            var dialog = new AddCategory();
            dialog.RefreshMyCategory += (s, e) => { };
            View view = dialog.OnCreateView(new LayoutInflater(), null, null);
            view.FindViewById<EditText>(Resource.Id.txtCategory).Text = name;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => view.FindViewById<Button>(Resource.Id.btnSaveNewCategory).PerformClick());
            AndroidHost.RunUntilIdle();
        }

        [Fact]
        public void ACategoryIsSavedAndADuplicateOfferedForDeletion()
        {
            Phone.Ready();
            AddCategory(" Snacks ");
            Assert.Equal("Snacks", MainSettings.SelectedVendor);
            Assert.Contains(DAL.GetCategories(Phone.Company, "Main Street", out string error), c => c.Category == "Snacks");

            AddCategory("Snacks");
            Assert.Contains("Category Exists", Phone.Screen);
            Phone.Tap("OK");
            Assert.DoesNotContain(DAL.GetCategories(Phone.Company, "Main Street", out error), c => c.Category == "Snacks");
        }
    }
}
