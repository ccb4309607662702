using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// The back-office calls through the program's WebPortal and the real SOAP client, against the
    /// stand-in on 127.0.0.1.
    /// </summary>
    public class BackOfficeTests
    {
        [Fact]
        public void SettingsSignOnAndRefreshBringTheCompanysMaster()
        {
            Phone.Start();
            // No company is chosen yet, as on a new device.
            MainSettings.selectedCompany = null;
            // The cleared company is saved as well as set, so the Settings screen has no company
            // to start from.
            MainSettings.Save(out string error);
            Phone.Tap("Settings");
            Phone.Type("[entry]", Phone.Url);
            Phone.Tap("Test");
            Assert.True(Phone.Printed("[toast] Successful test"));
            Phone.Type("(User)", "demo");
            Phone.Type("(Password)", "wrong");
            Phone.Tap("Sign On");
            Assert.True(Phone.Printed("[toast] Sign on failed Invalid user name or password"));
            Phone.Type("****", "demo");
            Phone.Tap("Sign On");
            Assert.True(Phone.Shows("Corner Shop Co | 1 Demo Market Co"));
            Phone.Choose("Company:", "Corner Shop Co");
            Assert.True(Phone.Shows("{0 Airport | 1 Downtown}"));
            // Choosing a company is already written to settings.txt while the Settings screen is
            // still open.
            Assert.Contains("\"Name\":\"Corner Shop Co\"", File.ReadAllText(Path.Combine(Phone.Folder, "Documents", "settings.txt")));
            // Switching to the test company replaces the store list with its three stores.
            Phone.Choose("Company:", Phone.Company);
            Assert.True(Phone.Shows("{0 Hilltop | 1 Main Street | 2 Riverside}"));
            Phone.Choose("Store:", "Main Street");
            Phone.Back();
            Assert.Equal(Phone.CompanyId, MainSettings.selectedCompany.CompanyId);
            // 101 is the StoreID of the Main Street store chosen above.
            Assert.Equal("101", MainSettings.selectedStore.StoreID);

            // The download must reach 100% and offer Ok before the menu returns, and the values
            // checked next can only have come from the installed master.
            Phone.Tap("Refresh Master");
            Assert.True(Phone.Shows("[button] Ok"));
            Assert.Contains("100%", Phone.Screen);
            Phone.Tap("[button] Ok");
            Assert.StartsWith("== Menu ==", Phone.Screen);
            Assert.Equal(1.5m, MasterDAL.GetVersion(out error));
            Assert.True(MainSettings.CurrentSettings.LotteryEnabled);
            Assert.Equal("Cola 12oz Can", MasterDAL.ItemPkgByBarcode("074123001015").Name);
        }

        [Fact]
        public void UploadSendsCompleteInvoicesAndDeletesThem()
        {
            Phone.Ready();
            var header = new TransactionHeader { TransactionType = "Purchase", InvoiceNumber = "UP-7", VendorID = "V", TransactionComplete = true };
            DALLocal.InsertUpdateInvoice(out string error, header);
            // Only UP-7 gets a line; UP-8 is complete but has no lines.
            DALLocal.InsertUpdateItemLine(out error, header.HeaderId, new TransactionItem { Barcode = "074123001015", OrderNumber = "BC12", Quantity = 3 }, 0);
            var empty = new TransactionHeader { TransactionType = "Purchase", InvoiceNumber = "UP-8", VendorID = "V", TransactionComplete = true };
            DALLocal.InsertUpdateInvoice(out error, empty);

            Phone.Tap("Upload");
            Phone.Tap("[button] Upload");
            Assert.True(Phone.Shows("== Menu =="));
            string sent = File.ReadAllText(Phone.Received("_Transactions_"));
            Assert.Contains("\"InvoiceNumber\":\"UP-7\"", sent);
            Assert.DoesNotContain(DALLocal.GetAllInvoices(out error), h => h.HeaderId == header.HeaderId);
            // Only what was sent is deleted: an invoice with no lines is not sent, so it stays.
            Assert.Contains(DALLocal.GetAllInvoices(out error), h => h.HeaderId == empty.HeaderId);

            // UP-8 is the only invoice left and has no lines, so a second upload has nothing to
            // send and the Upload screen stays open.
            Phone.Tap("Upload");
            Phone.Tap("[button] Upload");
            Assert.True(Phone.Printed("[toast] Nothing to upload."));
            Assert.Contains("[button] Upload", Phone.Screen);
            // The empty invoice is removed so it does not carry over into the other tests that
            // share the local database.
            DALLocal.DeleteTransactionAndChildren(out error, empty.HeaderId);
        }

        [Fact]
        public void DatabaseItemsAndCountsGoBetweenDeviceAndBackOffice()
        {
            Phone.Ready();
            Phone.Tap("Send Database");
            Assert.Contains("Database sent.", Phone.Screen);
            Phone.Tap("Ok");
            // Save puts the StoreID last and the .sqlite extension after it, so the chosen store
            // 101 gives a name ending in _101.sqlite.
            Assert.EndsWith("_101.sqlite", Phone.Received("_Database_"));

            Phone.Tap("Get Items");
            Assert.Contains("Items received.", Phone.Screen);
            Phone.Tap("Ok");
            // The barcode comes from the items just received, not from an invoice.
            Assert.Equal("Candy Bar", MasterDAL.FindSimpleItemPkgGivenBarcode("033888002057").name);

            DALLocal.InsertSimplePhysicalCountRecord(out string error, new SimplePhysicalCountData { StoreID = "101", Barcode = "033888002057", Quantity = 4 });
            Phone.Tap("Send Counts");
            Assert.Contains("Counts sent.", Phone.Screen);
            Phone.Tap("Ok");
            // Counts are saved with a null company and the store name, for example
            // timestamp_SimplePhysicalCount__Main Street.json, so the file is found by "Main
            // Street".
            var counts = JsonConvert.DeserializeObject<SimplePhysicalCountData[]>(File.ReadAllText(Phone.Received("Main Street")));
            Assert.Contains(counts, c => c.Barcode == "033888002057" && c.Quantity == 4);
        }

        [Fact]
        public void AWrongUrlOrAStoppedServerEndsInAMessage()
        {
            Phone.Ready();
            Phone.Tap("Settings");
            // A wrong path on the right port must make Test fail.
            Phone.Type("[entry]", "http://127.0.0.1:" + Phone.Port + "/Wrong.asmx");
            Phone.Tap("Test");
            Assert.True(Phone.Printed("[toast] Unsuccessful test"));
            // Nothing answers on port 1, so the following calls end in "Connection refused".
            Phone.Type("[entry]", "http://127.0.0.1:1/ScannerWebService.asmx");
            Phone.Back();

            Phone.Tap("Refresh Master");
            Assert.True(Phone.Shows("Download Failed Connection refused"));
            Phone.Back();
            Phone.Tap("Send Database");
            Assert.True(Phone.Printed("[toast] Unable to send the database Connection refused"));
            Assert.Contains("Failed.", Phone.Screen);
            Phone.Tap("Ok");
            Phone.Tap("Settings");
            // The working address is typed back so the later tests can reach the service.
            Phone.Type("[entry]", Phone.Url);
        }
    }
}
