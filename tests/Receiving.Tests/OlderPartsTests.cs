using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Linq;
using LocalDataAccess.Droid;
using WCF = LocalDataAccess.Droid.ScannerCollectionWCF;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// The older data-collection parts that no screen opens: AddCategory over DAL's client
    /// database, and WebPortal's downloads into it.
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

        static void Complete(WebPortal portal, string handler, System.EventArgs args)
        {
            typeof(WebPortal).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(portal, new object[] { null, args });
            AndroidHost.RunUntilIdle();
        }

        [Fact]
        public void ACategoryIsSavedAndADuplicateOfferedForDeletion()
        {
            Phone.Ready();
            AddCategory(" Snacks ");
            Assert.Equal("Snacks", MainSettings.SelectedVendor);
            Assert.Contains(DAL.GetCategories(Phone.Company, "Main Street", out string error), c => c.Category == "Snacks");

            // A client download that can't be written keeps the client database; a failed
            // download, or one with no web service to call, is told.
            var portal = new WebPortal { Caller = new SettingsDetails() };
            Complete(portal, "ImportClientCompleted", new WCF.ExportClientDatabaseCompletedEventArgs(new object[] { null, "", false, true }, null, false, null));
            Assert.Contains(DAL.GetCategories(Phone.Company, "Main Street", out error), c => c.Category == "Snacks");
            Complete(portal, "ImportMasterCompleted", new WCF.ExportDatabaseCompletedEventArgs(null, new System.TimeoutException("No answer"), false, null));
            Complete(portal, "ImportClientCompleted", new WCF.ExportClientDatabaseCompletedEventArgs(null, new System.TimeoutException("No answer"), false, null));
            Assert.True(Phone.Printed("Error importing master No answer") && Phone.Printed("Error importing client No answer"));
            portal.ImportClient("1", portal.Caller);
            Assert.True(Phone.Printed("Error connecting to web service"));

            // A database copied in from a file that is missing keeps the one there.
            Assert.False(DAL.OverwriteDB(System.IO.Path.Combine(Phone.Folder, "missing.sqlite"), out error, DAL.ClientName));
            Assert.Contains(DAL.GetCategories(Phone.Company, "Main Street", out error), c => c.Category == "Snacks");

            // One client's barcodes replaced from a file keep the other client's rows, and a file
            // that can't be read keeps the client's own.
            var other = new LocalDataAccess.ClientBarcode { ClientNumber = "B", BarCode = "222" };
            DAL.InsertUpdateBarCode(other, out error);
            string source = System.IO.Path.Combine(Phone.Folder, "barcodes.sqlite");
            using (var db = new SQLite.SQLiteConnection(source, true))
            {
                db.CreateTable<LocalDataAccess.ClientBarcode>();
                db.InsertOrReplace(new LocalDataAccess.ClientBarcode { ID = other.ID, ClientNumber = "A", BarCode = "111" });
            }
            Assert.True(DAL.OverwriteClientBarcode("A", source, out error));
            Assert.False(DAL.OverwriteClientBarcode("A", Phone.Folder, out error));
            using (var db = new SQLite.SQLiteConnection(Xamarin.Forms.DependencyService.Get<IFileIO>().GetDatabasePath(DAL.ClientName), true))
            {
                Assert.Equal(new[] { "111", "222" }, db.Table<LocalDataAccess.ClientBarcode>().Select(b => b.BarCode).OrderBy(b => b));
            }

            AddCategory("Snacks");
            Assert.Contains("Category Exists", Phone.Screen);
            Phone.Tap("OK");
            Assert.DoesNotContain(DAL.GetCategories(Phone.Company, "Main Street", out error), c => c.Category == "Snacks");
        }
    }
}
