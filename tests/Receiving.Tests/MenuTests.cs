using System.IO;
using SQLite;
using Xunit;

namespace Receiving.Tests
{
    public class MenuTests
    {
        [Fact]
        public void EveryMenuEntryOpensAndGoesBack()
        {
            Phone.Start();
            foreach (var (entry, title) in new[]
            {
                ("Receiving", "== Invoices =="), ("Inquiry", "== Inquiry =="), ("Physical Count", "== PhysicalCount =="),
                ("Simple Count", "== SimplePhysicalCount =="), ("Lottery", "== LotteryMenu =="), ("Upload", "== UploadForm =="),
                ("Settings", "== Settings ==")
            })
            {
                Assert.True(Phone.Shows("[button] " + entry), entry);
                Phone.Tap("[button] " + entry);
                Assert.StartsWith(title, Phone.Screen);
                Phone.Back();
                Assert.StartsWith("== Menu ==", Phone.Screen);
            }
        }

        [Fact]
        public void ThePopupsAndHistoriesOpen()
        {
            Phone.Start();
            Phone.Tap("Inquiry");
            Phone.Tap("Find");
            Assert.StartsWith("== FindPopup ==", Phone.Screen);
            Phone.Back();
            Phone.Back();

            Assert.True(Phone.Shows("[button] Physical Count"));
            Phone.Tap("Physical Count");
            Phone.Tap("History");
            Assert.StartsWith("== Count History ==", Phone.Screen);
            Phone.Back();
            Phone.Back();

            Assert.True(Phone.Shows("[button] Lottery"));
            Phone.Tap("[button] Lottery");
            Phone.Tap("Lottery Receipt");
            Phone.Tap("History");
            Assert.StartsWith("== Lottery History ==", Phone.Screen);
        }

        [Fact]
        public void AMasterOfAnotherVersionAsksForTheUpdate()
        {
            string built = Path.Combine(Phone.Folder, "other-version.sqlite");
            using (var db = new SQLiteConnection(built))
            {
                db.CreateTable<Version>();
                db.Insert(new Version { VersionNumber = 9.9m });
            }
            Phone.Start();
            Assert.True(MasterDAL.OverwriteDB(built, out string error, MasterDAL.MasterName));
            Phone.Tap("Refresh Master");
            Phone.Tap("Abort");
            Assert.StartsWith("== Incorrect Version ==", Phone.Screen);
            Assert.Contains("version 1.5", Phone.Screen);
            File.Delete(MasterDAL.DBFilePath);
        }
    }
}
