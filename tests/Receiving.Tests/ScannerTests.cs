/*
 * Drives a simulated phone through the Phone and AndroidHost helpers to check how scans reach
 * pages, how ScanPage.SetData splits a raw scan into barcode and type, how beep and volume choices
 * carry across a restart, and how a label reaches a paired printer. The tests share process-wide
 * state such as the selected printer, environment variables and the host output log, so each one
 * sets what it needs before acting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;
using Receiving.Pages;
using Xamarin.Forms;
using Xunit;

namespace Receiving.Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// Each model's SDK, through ScannerClass and DataReceiver, brings the scan and its type to
        /// the page on top, none while the app sleeps or the page has scanning off.
        /// </summary>
        [Theory]
        [InlineData("RS30")]
        [InlineData("PA726")]
        [InlineData("EA602")]
        public void AScanReachesThePageOnTopOnEachModel(string model)
        {
            Phone.Ready(model);
            Phone.Tap("Inquiry");
            // The word after the barcode is handed on as its type, which is read from ScanPage
            // itself and not from a page instance.
            Phone.Do("scan 074123001015 EAN13");
            Assert.Contains("Name: Cola 12oz Can", Phone.Screen);
            Assert.Equal("EAN13", ScanPage.BarCodeType);

            Phone.Do("sleep");
            // The app is asleep, so this scan is dropped and the screen still shows the can and
            // not the 2L item.
            Phone.Do("scan 074123002029");
            Assert.Contains("Name: Cola 12oz Can", Phone.Screen);
            Phone.Do("resume");
            Phone.Do("scan 074123002029");
            Assert.Contains("Name: Cola 2L", Phone.Screen);

            Phone.Tap("Find");
            Phone.Do("scan 033888001043");
            // After Cancel the Inquiry page still shows the 2L item, so the scan made while Find
            // was open changed nothing.
            Phone.Tap("Cancel");
            Assert.Contains("Name: Cola 2L", Phone.Screen);
        }

        /// <summary>
        /// Records each barcode with the type ScanPage holds at that moment, and on the first scan
        /// calls SetData again from inside SetScanData, as if a second scan arrived while the first
        /// is handled.
        /// </summary>
        class RecordingPage : ScanPage
        {
            public readonly List<string> Scans = new List<string>();

            protected override void SetScanData(string barcode)
            {
                Scans.Add(barcode + "/" + BarCodeType);
                if (Scans.Count == 1)
                {
                    // This nested call is made while the first scan is still in progress, so the
                    // test expects it never to be recorded.
                    SetData("again,EAN8");
                }
            }
        }

        [Fact]
        public void AScanSplitsIntoCodeAndTypeAndOneArrivingDuringAnotherIsDropped()
        {
            Phone.Start();
            var page = new RecordingPage();
            page.SetData("111,UPC A");
            page.SetData("222");
            page.SetData("3,3,3");
            // A comma splits code from type, so "111,UPC A" gives 111/UPC A. With no comma, "222"
            // gets an empty type rather than the previous one. "3,3,3" gives code 3 with an empty
            // type. The nested "again,EAN8" is absent.
            Assert.Equal(new[] { "111/UPC A", "222/", "3/" }, page.Scans);
        }

        [Fact]
        public void TheBeepAndVolumeChosenInSettingsReachThePa726AfterARestart()
        {
            Phone.Ready("PA726");
            // Counts beep lines written so far, so comparing the count before and after a scan
            // tells whether that scan beeped.
            int Beeps() => AndroidHost.Output.Count(l => l == "[beep]");
            // Mute must silence the good-scan beep and Default must sound it, while each chosen
            // volume must show on the error sound.
            foreach (var (beep, sounds, volume) in new[] { ("Mute", false, "0.2"), ("Default", true, "0.8") })
            {
                Phone.Tap("Settings");
                Phone.Tap("Beep Type");
                Phone.Tap("Volume");
                Phone.Do("type 2 " + volume);
                Phone.Back();
                Phone.Tap(beep);
                Phone.Back();
                // The restart checks that the choices were saved and are applied when the scanner
                // starts again.
                Phone.Restart("PA726");
                Phone.Tap("Inquiry");
                int before = Beeps();
                Phone.Do("scan 074123001015");
                Assert.Equal(sounds, Beeps() > before);
                Phone.Do("scan 999");
                // The unknown code plays error.wav, and the logged line ends with the chosen
                // volume.
                Assert.Equal("[sound] error.wav " + volume, AndroidHost.Output.Last(l => l.StartsWith("[sound]")));
                Phone.Back();
            }
        }

        [Fact]
        public void LabelPrintedLandsInThePairedPrinter()
        {
            Phone.Start();
            // The printer must be among the paired devices before it is chosen by name.
            Assert.Contains("ZQ520", DependencyService.Get<IBlueTooth>().PairedDevices());
            MainSettings.BlueToothPrinterSelected = "ZQ520";
            LabelPrint.Print("^XA^FDlabel one^FS^XZ");
            string printer = Path.Combine(Phone.Folder, "printer-ZQ520.txt");
            // Printing finishes after Print returns, so the file the simulated printer writes is
            // polled for up to ten seconds.
            Assert.True(AndroidHost.RunUntil(() => File.Exists(printer) && File.ReadAllText(printer).Contains("label one"), System.TimeSpan.FromSeconds(10)));

            // A paired printer that is switched off: the user is told.
            System.Environment.SetEnvironmentVariable("RECEIVING_PRINTERS_OFF", "ZQ520");
            LabelPrint.Print("^XA^FDlabel two^FS^XZ");
            bool told = AndroidHost.RunUntil(() => Phone.Printed("[toast] Unable to connect to printer."), System.TimeSpan.FromSeconds(10));
            // The variable is cleared before asserting, so a failure does not leave the printer
            // off for later tests.
            System.Environment.SetEnvironmentVariable("RECEIVING_PRINTERS_OFF", null);
            Assert.True(told);
        }
    }
}
