/*
 * Runs store workflows on the simulated phone: item inquiry with a price change and label,
 * physical count by shift, simple count after a master refresh, printer selection, and the error
 * log. The constructor readies the phone before each test. Label output is checked by polling the
 * file the simulated printer writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// Inquiry, physical and simple counts, label printing and the log (jobs 2's log, 8, 9, 10,
    /// 15) on the sample master of Demo Market Co.
    /// </summary>
    public class StoreTests
    {
        /// <summary>
        /// File the simulated printer writes to, shared by every test here that prints.
        /// </summary>
        static string Printer => Path.Combine(Phone.Folder, "printer-ZQ520.txt");

        /// <summary>
        /// Polls for up to ten seconds, because printing completes after the call that starts it.
        /// Returns true once the file holds the text.
        /// </summary>
        static bool Printed(string text) => AndroidHost.RunUntil(() => File.Exists(Printer) && File.ReadAllText(Printer).Contains(text), TimeSpan.FromSeconds(10));

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a readied phone.
        /// </summary>
        public StoreTests()
        {
            Phone.Ready();
        }

        [Fact]
        public void InquiryShowsPackagesKeepsAPriceChangeAndPrintsTheLabel()
        {
            MainSettings.BlueToothPrinterSelected = "ZQ520";
            // Saving before the restart keeps the printer choice, which is loaded again when the
            // app starts.
            MainSettings.Save(out string error);
            Phone.Restart();
            Phone.Tap("Inquiry");
            Phone.Tap("Find");
            Phone.Type("[entry]", "074123001015");
            Assert.Contains("Name: Cola 12oz Can", Phone.Screen);
            // Tapping more.png moves from the can to the 6 pack of the same item.
            Phone.Tap("more.png");
            Assert.Contains("Name: Cola 12oz 6 Pack", Phone.Screen);
            Phone.Type("Retail:", "6.49");
            Phone.Tap("[button] Print");
            // The retail of 6.49 typed above is printed on the label as $6.49.
            Assert.True(Printed("^FD$6.49^FS"));

            // Of several packages, the first active one is shown.
            Phone.Do("scan 074123005092");
            Assert.Contains("Name: Iced Tea 12 Pack", Phone.Screen);

            Phone.Do("scan 999000111222");
            Assert.Contains("Item not found in pricebook", Phone.Screen);
            Assert.True(Phone.Printed("[sound] error.wav"));
            // The price change is kept in a local invoice of type PriceChange. Single asserts
            // there is exactly one, and its line for package P102 holds 6.49.
            var header = DALLocal.GetAllInvoices(out error, "PriceChange").Single();
            Assert.Equal(6.49m, DALLocal.GetPriceChangesForInvoice(out error, header.HeaderId).Single(p => p.ItemPkgID == "P102").Price);

            Phone.Do("scan 074123001015");
            Phone.Tap("more.png");
            // Coming back to the 6 pack shows the saved price as pending and prefills it.
            Assert.Contains("pending price change", Phone.Screen);
            Assert.Contains("[entry] 6.49", Phone.Screen);
        }

        [Fact]
        public void PhysicalCountAsksTheShiftAddsCountsAndBringsBackHistory()
        {
            Phone.Tap("Physical Count");
            // Physical Count asks for the shift first, and it is shown afterwards as Shift # 2.
            Assert.StartsWith("== GetShift ==", Phone.Screen);
            Phone.Type("[entry]", "2");
            Assert.Contains("Shift # 2", Phone.Screen);

            Phone.Do("scan 055666001069");
            Phone.Type("Add:", "5");
            Phone.Do("scan 055666001069");
            Phone.Type("Add:", "3");
            // Adds accumulate per item: 5 then 3 gives 8.
            Assert.Contains("Count: 8", Phone.Screen);
            int errors = AndroidHost.Output.Count(l => l.StartsWith("[error]"));
            // A lone "." is not a number, so it must log no error and leave the count at 8.
            Phone.Type("Add:", ".");
            Assert.Equal(errors, AndroidHost.Output.Count(l => l.StartsWith("[error]")));
            Assert.Contains("Count: 8", Phone.Screen);

            Phone.Do("scan 074123001015");
            // This barcode matches more than one package, so a pick list appears before the item
            // is shown.
            Assert.StartsWith("== ListPick ==", Phone.Screen);
            Phone.Tap("6 Pack");
            Assert.Contains("Name: Cola 12oz 6 Pack", Phone.Screen);

            Phone.Tap("History");
            Phone.Tap("Orange Juice");
            Phone.Type("[entry]", "2");
            Assert.Contains("Name: Orange Juice 52oz", Phone.Screen);
            // Choosing the item from History with shift 2 brings back the count of 8 entered
            // earlier.
            Assert.Contains("Count: 8", Phone.Screen);
        }

        [Fact]
        public void SimpleCountCountsListedItemsForTheStore()
        {
            // Items got again after a refresh replace the ones got before it.
            Phone.Tap("Get Items");
            Phone.Tap("Ok");
            Phone.Tap("Refresh Master");
            // Waits for the refresh to finish, shown by its Ok button. The result is not asserted.
            Phone.Shows("[button] Ok");
            Phone.Tap("[button] Ok");
            Phone.Tap("Get Items");
            Phone.Tap("Ok");
            Phone.Tap("Simple Count");
            Phone.Do("scan 055666002073");
            Assert.Contains("Ground Coffee 12oz", Phone.Screen);
            Phone.Type("Add:", "4");
            Phone.Do("scan 055666002073");
            Phone.Type("Add:", "2");
            // Adds of 4 and 2 leave one record of 6 for store 101; Single asserts there are not
            // two records.
            Assert.Equal(6, DALLocal.FindExistingSimplePhysicalCountRecord(out string error, "101", "055666002073").Single().Quantity);

            Phone.Do("scan 123123123123");
            Assert.Contains("Not in Pricebook", Phone.Screen);
            // A code missing from the pricebook plays the error sound as well as showing the
            // message.
            Assert.True(Phone.Printed("[sound] error.wav"));
        }

        [Fact]
        public void TheChosenPrinterGetsTestPrintsAndIsHandedBackOnResume()
        {
            Phone.Tap("Settings");
            Phone.Tap("Printer");
            Phone.Choose("Select a bluetooth device", "ZQ520");
            Phone.Tap("Connect");
            // Connect makes the chosen printer write its file.
            Assert.True(AndroidHost.RunUntil(() => File.Exists(Printer), TimeSpan.FromSeconds(10)));
            // The file is deleted so that the next check sees only what resume produces.
            File.Delete(Printer);
            Phone.Do("sleep");
            Phone.Do("resume");
            // Resuming must connect to the chosen printer again and write the file anew.
            Assert.True(AndroidHost.RunUntil(() => File.Exists(Printer), TimeSpan.FromSeconds(10)));

            Phone.Back();
            Phone.Tap("Test Print");
            Assert.True(Printed("Bubble Yum JR WaterMelon Gum"));
        }

        [Fact]
        public async Task LoggedErrorsAreListedShownAndCleared()
        {
            // Writes straight to the local database to plant an entry four days old.
            using (var db = new SQLite.SQLiteConnection(Xamarin.Forms.DependencyService.Get<IFileIO>().GetDatabasePath(DALLocal.LocalName)))
            {
                db.CreateTable<Log>();
                db.Insert(new Log { WhenOccurred = DateTime.Now.AddDays(-4), WhatHappened = "Old failure" });
            }
            // Awaited so that the new entry and the removal of old ones are done before the log is
            // read.
            await DALLocal.Log("Test failure 42", "at Somewhere.Line(7)");
            // Entries older than three days go as a new one comes.
            Assert.DoesNotContain(DALLocal.GetLog(out string error), l => l.WhatHappened == "Old failure");
            Phone.Tap("Settings");
            Phone.Tap("View Log");
            Phone.Tap("Test failure 42");
            // Tapping an entry shows its detail, the second argument given to Log.
            Assert.Contains("at Somewhere.Line(7)", Phone.Screen);
            Phone.Back();
            Phone.Tap("Clear Log");
            Assert.DoesNotContain("Test failure 42", Phone.Screen);
            // Clear Log empties the stored table, not only the list on screen.
            Assert.Empty(DALLocal.GetLog(out error));
        }
    }
}
