using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xunit;

namespace Receiving.Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// Each model's SDK, through ScannerClass and DataReceiver, delivers "code,type" under the
        /// name of the scanner state, and nothing while the state is Off.
        /// </summary>
        [Theory]
        [InlineData("RS30")]
        [InlineData("PA726")]
        [InlineData("EA602")]
        public void ScanReachesTheStateSubscriberOnEachModel(string model)
        {
            Phone.Start(model);
            var received = new List<string>();
            MessagingCenter.Subscribe<string>(this, "Inquiry", code => received.Add(code));
            var scanner = DependencyService.Get<IMessage>();

            scanner.SetScannerState(MainSettings.ScannerStateType.Inquiry);
            Phone.Do("scan 074123001015 EAN13");
            scanner.SetScannerState(MainSettings.ScannerStateType.Off);
            Phone.Do("scan 033888001043");

            Assert.Equal(new[] { "074123001015,EAN13" }, received);
        }

        [Fact]
        public void LabelPrintedLandsInThePairedPrinter()
        {
            Phone.Start();
            Assert.Contains("ZQ520", DependencyService.Get<IBlueTooth>().PairedDevices());
            MainSettings.BlueToothPrinterSelected = "ZQ520";
            LabelPrint.Print("^XA^FDlabel one^FS^XZ");
            string printer = Path.Combine(Phone.Folder, "printer-ZQ520.txt");
            Assert.True(Android.Runtime.AndroidHost.RunUntil(() => File.Exists(printer) && File.ReadAllText(printer).Contains("label one"), System.TimeSpan.FromSeconds(10)));
        }
    }
}
