/*
 * Checks the rules under the invoice screens by calling ProcessBarcode, DALLocal, LabelPrint and
 * GPCalculations directly. Phone only starts or readies the app where a rule reads the master or
 * the settings. The All Scans test turns the setting on through the Settings screen and turns it
 * off again in a finally block.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// The rules the invoice screens rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Passed as the vendor id in the barcode checks below.
        /// </summary>
        const string Valley = "5c1e8a2b-7d3f-4a9e-b1c6-2e8f4a7d9b13";

        [Fact]
        public void ABarcodeIsOneNoneOrSeveralOfTheVendorsPackages()
        {
            Phone.Ready();
            // One line already on header 5: barcode 074123001015 as package BC12 of 24.
            var lines = new ObservableCollection<TransactionItem> { new TransactionItem { HeaderId = 5, Barcode = "074123001015", OrderNumber = "BC12", PurchaseQty = 24 } };

            // OneFound fills local with the matching line and vendorItems with the BC12 package.
            Assert.Equal(ProcessBarcode.BarcodeStatus.OneFound, ProcessBarcode.DetermineBarcodeStatus("074123001015", lines, Valley, 5, out var local, out var vendorItems));
            Assert.Single(local);
            Assert.Equal("BC12", vendorItems[0].OrderNumber);
            // A line counts as local only when both the order number and the purchase quantity
            // match: BC12 of 24 is found, BC12 of 12 is not.
            Assert.True(ProcessBarcode.IsBarcodeLocal("BC12", 24, 5, lines, out var found));
            Assert.False(ProcessBarcode.IsBarcodeLocal("BC12", 12, 5, lines, out found));

            // This barcode is two of the vendor's packages, listed BW24 then BW12.
            Assert.Equal(ProcessBarcode.BarcodeStatus.MultipleFound, ProcessBarcode.DetermineBarcodeStatus("074123003033", lines, Valley, 5, out local, out vendorItems));
            Assert.Equal(new[] { "BW24", "BW12" }, new[] { vendorItems[0].OrderNumber, vendorItems[1].OrderNumber });
            // A barcode of another vendor's item is NoneFound for this vendor.
            Assert.Equal(ProcessBarcode.BarcodeStatus.NoneFound, ProcessBarcode.DetermineBarcodeStatus("033888001043", lines, Valley, 5, out local, out vendorItems));
            // A barcode of only a space is Ignore.
            Assert.Equal(ProcessBarcode.BarcodeStatus.Ignore, ProcessBarcode.DetermineBarcodeStatus(" ", lines, Valley, 5, out local, out vendorItems));
        }

        [Fact]
        public void AllScansKeepsEachCountWhereOtherwiseTheyAddUp()
        {
            Phone.Ready();
            Phone.Tap("Settings");
            // TapAfter taps the first off switch at or below the All Scans line.
            Phone.TapAfter("All Scans", "[switch] off");
            Phone.Back();
            try
            {
                Phone.Tap("Physical Count");
                Phone.Type("[entry]", "1");
                Phone.Do("scan 033888002057");
                Phone.Type("Count:", "5");
                Phone.Do("scan 033888002057");
                Phone.Type("Count:", "3");
                var header = DALLocal.GetAllInvoices(out string error, "PhysicalCount").Single();
                // With All Scans on, two scans of one item keep two rows, 5 and 3, rather than one
                // count of 8.
                Assert.Equal(new[] { 5m, 3m }, DALLocal.GetCountsForInvoice(out error, header.HeaderId, true).Where(c => c.Barcode == "033888002057").Select(c => c.Count));
            }
            finally
            {
                MainSettings.AllScans = false;
                MainSettings.Save(out string error);
            }
        }

        [Fact]
        public void APriceChangeIsKeptOncePerItem()
        {
            // Only Start is needed, since the price changes are written straight into the local
            // database.
            Phone.Start();
            DALLocal.InsertUpdatePriceChange(out string error, 900, new TransactionPriceChange { ItemPkgID = "P900", Price = 1 });
            // A second change for the same ItemPkgID reports Updated and leaves one row, now with
            // price 2.
            Assert.Equal(DALLocal.AddUpdateResult.Updated, DALLocal.InsertUpdatePriceChange(out error, 900, new TransactionPriceChange { ItemPkgID = "P900", Price = 2 }));
            Assert.Equal(2m, DALLocal.FindExistingPriceChange(out error, "P900").Single().Price);
        }

        [Fact]
        public void TheLabelCarriesStoreBarcodePriceAndName()
        {
            // The symbology text picks the ZPL barcode command: ^BU (UPC-A) for upc a, ^BE for
            // EAN13 and ^B3 for CODE39; ^FD opens a field's data and ^FS ends it.
            string label = LabelPrint.MakeMyZPLLabel("Main Street", "Candy Bar", "033888002057", "$1.19", "upc a");
            Assert.Contains("^FDStore:Main Street", label);
            Assert.Contains("^BUN,120\r\n^FD033888002057^FS", label);
            Assert.Contains("^FD$1.19^FS", label);
            Assert.Contains("^FDCandy Bar^FS", label);
            Assert.Contains("^FO120,70,120", LabelPrint.MakeMyZPLLabel("S", "N", "1", "$1", "QR"));
            Assert.Contains("^BEN,120", LabelPrint.MakeMyZPLLabel("S", "N", "1", "$1", "EAN13"));
            Assert.Contains("^B3N,N,120", LabelPrint.MakeMyZPLLabel("S", "N", "1", "$1", "CODE39"));
        }

        [Fact]
        public void GpIsOnTheRetailOfAPurchasePackLessRebates()
        {
            // 12 and 9 give (12 − 9) / 12 = 25%; a 3 in the fourth argument brings the 9 down to
            // 6, giving 50%; a zero last argument gives 0.
            Assert.Equal(25m, GPCalculations.CalculateGP(12, 1, 9, 0, 1));
            Assert.Equal(50m, GPCalculations.CalculateGP(12, 0, 9, 3, 1));
            Assert.Equal(0m, GPCalculations.CalculateGP(12, 1, 9, 0, 0));
            // The string form gives (3 − 2) / 3 = 33.33%, to two decimals.
            Assert.Equal("33.33", GPCalculations.SimpleCalculateGPString(2, 3));
        }
    }
}
