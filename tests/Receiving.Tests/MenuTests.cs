/*
 * Checks the main menu, its popups and histories by tapping through the app with Phone and
 * comparing the first line of each screen. The first test opens every entry twice and goes back
 * each time; it notes the log's highest Id beforehand, so only entries written during the test are
 * searched for NameScope. The last test installs a master of another version, points the web
 * service at a port with nothing served, and restores the URL once the update has failed.
 */
using System.IO;
using System.Linq;
using Android.Runtime;
using SQLite;
using Xunit;

namespace Receiving.Tests
{
    public class MenuTests
    {
        [Fact]
        public void EveryMenuEntryOpensAndGoesBack()
        {
            Phone.Ready();
            // DefaultIfEmpty gives 0 on an empty log so Max doesn't throw; entries with a higher
            // Id are the ones written after this point.
            int logged = DALLocal.GetLog(out string error).Select(l => l.Id).DefaultIfEmpty().Max();
            var entries = new[]
            {
                ("Receiving", "== Invoices =="), ("Inquiry", "== Inquiry =="), ("Physical Count", "== GetShift =="),
                ("Simple Count", "== SimplePhysicalCount =="), ("Lottery", "== LotteryMenu =="), ("Upload", "== UploadForm =="),
                ("Settings", "== Settings ==")
            };
            // Concat runs the list twice, so each page is opened again after it has been left
            // once.
            foreach (var (entry, title) in entries.Concat(entries))
            {
                // Shows waits up to 20 seconds for the button, giving the menu time to come back
                // from the previous page.
                Assert.True(Phone.Shows("[button] " + entry), entry);
                Phone.Tap("[button] " + entry);
                Assert.StartsWith(title, Phone.Screen);
                Phone.Back();
                // Physical Count opens the shift prompt over the count page, so one back leaves
                // the prompt and a second leaves the page.
                if (title == "== GetShift ==")
                {
                    Assert.StartsWith("== PhysicalCount ==", Phone.Screen);
                    Phone.Back();
                }
                Assert.StartsWith("== Menu ==", Phone.Screen);
            }
            Assert.DoesNotContain(DALLocal.GetLog(out error), l => l.Id > logged && l.WhatHappened.Contains("NameScope"));
        }

        [Fact]
        public void ThePopupsAndHistoriesOpen()
        {
            Phone.Ready();
            Phone.Tap("Inquiry");
            Phone.Tap("Find");
            Assert.StartsWith("== FindPopup ==", Phone.Screen);
            Phone.BackToMenu();

            Assert.True(Phone.Shows("[button] Physical Count"));
            // Backing out of the shift prompt leaves the count page, where History is tapped.
            Phone.Tap("Physical Count");
            Phone.Back();
            Phone.Tap("History");
            Assert.StartsWith("== Count History ==", Phone.Screen);
            Phone.BackToMenu();

            Assert.True(Phone.Shows("[button] Lottery"));
            Phone.Tap("[button] Lottery");
            // The same path for lottery: back out of Receipt's first prompt to reach its History.
            Phone.Tap("Lottery Receipt");
            Phone.Back();
            Phone.Tap("History");
            Assert.StartsWith("== Lottery History ==", Phone.Screen);
        }

        [Fact]
        public void AMasterOfAnotherVersionAsksForTheUpdate()
        {
            // A master file built here whose one Version row says 9.9, unlike the 1.5 that Ready
            // checks for.
            string built = Path.Combine(Phone.Folder, "other-version.sqlite");
            using (var db = new SQLiteConnection(built))
            {
                db.CreateTable<Version>();
                db.Insert(new Version { VersionNumber = 9.9m });
            }
            Phone.Start();
            string url = MainSettings.WebServiceUrl;
            // Port 1 on the loopback gets the Update below to end in the download-failed toast
            // within 30 seconds.
            MainSettings.WebServiceUrl = "http://127.0.0.1:1/ScannerWebService.asmx";
            MainSettings.Save(out string error);
            Assert.True(MasterDAL.OverwriteDB(built, out error, MasterDAL.MasterName));
            Phone.Tap("Refresh Master");
            Phone.Tap("Abort");
            Assert.StartsWith("== Incorrect Version ==", Phone.Screen);
            Assert.Contains("version 1.5", Phone.Screen);
            Phone.Tap("[button] Update");
            Assert.True(AndroidHost.RunUntil(() => Phone.Printed("[toast] Download failed"), System.TimeSpan.FromSeconds(30)));
            // The failed update must not start another activity.
            Assert.DoesNotContain(AndroidHost.Output, l => l.StartsWith("[activity]"));
            MainSettings.WebServiceUrl = url;
            MainSettings.Save(out error);
            // Removes the 9.9 master so the following tests don't start on it.
            File.Delete(MasterDAL.DBFilePath);
        }
    }
}
