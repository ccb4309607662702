/*
 * Calls the data layer directly: saving, reading and deleting an invoice with its lines and counts
 * in the local store, looking things up in a hand-built master after it is installed, and saving
 * and loading the settings. Each test changes shared state and restores it: the installed master's
 * path is reset in a finally block, and the settings are saved back with AllScans off.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace Receiving.Tests
{
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            // xUnit creates a new instance for each test, so Phone.Start runs before every test in
            // this class.
            Phone.Start();
        }

        [Fact]
        public void InvoiceWithLinesAndCountsIsSavedReadAndDeletedWithItsChildren()
        {
            var header = new TransactionHeader { TransactionType = "Purchase", InvoiceNumber = "DAL-1", VendorID = "V1", TransactionComplete = true };
            // header.HeaderId is read after this insert and used as the parent key of the line and
            // the count below.
            Assert.Equal(DALLocal.AddUpdateResult.Created, DALLocal.InsertUpdateInvoice(out string error, header));
            var line = new TransactionItem { Barcode = "111", OrderNumber = "A1", Quantity = 2, Cost = 3 };
            Assert.Equal(DALLocal.AddUpdateResult.Created, DALLocal.InsertUpdateItemLine(out error, header.HeaderId, line, 0));
            var count = new TransactionItemPkgCount { HeaderId = header.HeaderId, Barcode = "111", Count = 5, SellQty = 1 };
            Assert.Equal(DALLocal.AddUpdateResult.Created, DALLocal.InsertUpdateTransactionCountByBarcode(out error, header.HeaderId, count));

            Assert.Contains(DALLocal.GetAllCompleteInvoices(out error, "Purchase"), h => h.InvoiceNumber == "DAL-1");
            Assert.Equal(2, DALLocal.GetLineItemsForInvoice(out error, header.HeaderId, true).Single().Quantity);
            Assert.Equal(5, DALLocal.GetCountsForInvoice(out error, header.HeaderId, true).Single().Count);

            // The children are checked afterwards too, so the delete must remove the lines and
            // counts as well as the header.
            Assert.True(DALLocal.DeleteTransactionAndChildren(out error, header.HeaderId));
            Assert.DoesNotContain(DALLocal.GetAllInvoices(out error), h => h.HeaderId == header.HeaderId);
            Assert.Empty(DALLocal.GetLineItemsForInvoice(out error, header.HeaderId, true));
            Assert.Empty(DALLocal.GetCountsForInvoice(out error, header.HeaderId, true));
        }

        [Fact]
        public void MasterLookupsReadAnInstalledMaster()
        {
            // The master is built by hand in Phone.Folder, then copied into place by OverwriteDB,
            // without going through the service.
            string built = Path.Combine(Phone.Folder, "built.sqlite");
            using (var db = new SQLiteConnection(built))
            {
                db.CreateTable<Vendor>();
                db.CreateTable<ItemPkg>();
                db.CreateTable<VendorItem>();
                db.CreateTable<Settings>();
                db.CreateTable<Version>();
                db.Insert(new Vendor { VendorID = "V1", Code = "ONE", Name = "First Vendor" });
                db.Insert(new Vendor { VendorID = "V2", Code = "TWO", Name = "Second Vendor" });
                db.Insert(new ItemPkg { ItemPkgID = "P1", ItemID = "I1", Barcode = "0001", SellQuantity = 1, Name = "Single" });
                // Both packages share barcode 0001 and ItemID I1, so a barcode lookup must return
                // both, Single before Six.
                db.Insert(new ItemPkg { ItemPkgID = "P6", ItemID = "I1", Barcode = "0001", SellQuantity = 6, Modifier = "6", Name = "Six" });
                // The only vendor item belongs to V2, so the vendor found through barcode 0001 is
                // Second Vendor, and order number ORD1 gives null for V1.
                db.Insert(new VendorItem { VendorItemID = "VI1", ItemID = "I1", VendorID = "V2", OrderNumber = "ORD1", PurchaseQuantity = 12 });
                db.Insert(new Settings { LotteryEnabled = false, AllowItemAdd = true });
                db.Insert(new Version { VersionNumber = 1.5m });
            }
            string path = DependencyService.Get<IFileIO>().GetDatabasePath("Installed.sqlite");
            try
            {
                Assert.True(MasterDAL.OverwriteDB(built, out string error, "Installed.sqlite"));
                // A source file that does not exist gives false rather than an exception.
                Assert.False(MasterDAL.OverwriteDB(Path.Combine(Phone.Folder, "missing.sqlite"), out error, "Installed.sqlite"));
                // Lookups read the file set here; resetting it to null in finally keeps other
                // tests from reading this master.
                MasterDAL.DBFilePath = path;

                Assert.Equal(new[] { "Single", "Six" }, MasterDAL.ItemPkgsByBarcode("0001").Select(p => p.Name));
                Assert.Equal("Second Vendor", MasterDAL.VendorsByBarcode("0001", out error).Single().Name);
                Assert.Equal("VI1", MasterDAL.VendorItemByItemNumber("ORD1", "V2").VendorItemID);
                Assert.Null(MasterDAL.VendorItemByItemNumber("ORD1", "V1"));
                Assert.True(MasterDAL.GetSettings().AllowItemAdd);
                Assert.Equal(1.5m, MasterDAL.GetVersion(out error));
            }
            finally
            {
                MasterDAL.DBFilePath = null;
            }
        }

        [Fact]
        public void SettingsSavedTwiceLoadBackTheSecond()
        {
            MainSettings.WebServiceUrl = "first";
            Assert.True(MainSettings.Save(out string error));
            MainSettings.WebServiceUrl = "127.0.0.1:1/second";
            MainSettings.AllScans = true;
            Assert.True(MainSettings.Save(out error));
            // Clearing the values in memory makes sure the asserts below see what Load read back,
            // not what is left over.
            MainSettings.WebServiceUrl = null;
            MainSettings.AllScans = false;

            MainSettings.Load(out error);
            // A successful Load leaves the error as an empty string, not null.
            Assert.Equal("", error);
            Assert.Equal("127.0.0.1:1/second", MainSettings.WebServiceUrl);
            Assert.True(MainSettings.AllScans);
            Assert.Equal("http://127.0.0.1:1/second", MainSettings.FixUrl(MainSettings.WebServiceUrl));
            Assert.Throws<ArgumentException>(() => MainSettings.FixUrl(" "));
            // AllScans is turned off and saved so later tests do not load it as true.
            MainSettings.AllScans = false;
            MainSettings.Save(out error);
        }
    }
}
