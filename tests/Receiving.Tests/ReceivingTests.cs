/*
 * Tests the purchase-invoice screens by driving them through Phone and reading back what DALLocal
 * stored. The constructor readies the app and opens Receiving, so each test starts on the invoice
 * list; AddInvoice fills the add form and Invoice finds a Purchase header by its number. Every
 * test uses its own invoice numbers so headers left by one test don't match in another. The last
 * test edits the master's Settings table directly and restores it in a finally block, since later
 * tests read the same master file.
 */
using System.Linq;
using SQLite;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// Receiving invoices (jobs 4 to 7) on the sample master of Demo Market Co.
    /// </summary>
    public class ReceivingTests
    {
        public ReceivingTests()
        {
            Phone.Ready();
            Phone.Tap("Receiving");
        }

        /// <summary>
        /// The optional scan is sent while the vendor list is open, before the vendor is tapped, so
        /// it can narrow the list. Shift 1 is always typed; the caller then taps Ok or moves on.
        /// </summary>
        static void AddInvoice(string vendor, string number, string scan = null)
        {
            Phone.Tap("[button] Add");
            Phone.Tap("Select Vendor");
            if (scan != null)
            {
                Phone.Do("scan " + scan);
            }
            Phone.Tap(vendor);
            Phone.Type("Invoice Number", number);
            Phone.Type("Shift Number", "1");
        }

        /// <summary>
        /// SingleOrDefault gives null once the invoice is deleted and throws if two Purchase
        /// headers share the number.
        /// </summary>
        static TransactionHeader Invoice(string number) =>
            DALLocal.GetAllInvoices(out string error, "Purchase").SingleOrDefault(h => h.InvoiceNumber == number);

        [Fact]
        public void InvoicesAreAddedSortedCompletedAndDeleted()
        {
            AddInvoice("Valley Beverage", "A-41");
            Phone.Tap("[button] Ok");
            AddInvoice("Grocery Wholesale", "B-41");
            Phone.Tap("[button] Ok");

            // Sorting by Vendor puts Grocery Wholesale's B-41 above Valley Beverage's A-41, and
            // sorting by Invoice Number turns the order back.
            Phone.Tap("[link] Vendor");
            Assert.True(Phone.Line("B-41") < Phone.Line("A-41"));
            Phone.Tap("[link] Invoice Number");
            Assert.True(Phone.Line("A-41") < Phone.Line("B-41"));

            // TapAfter finds the row holding A-41 and taps the unchecked checkbox in it, which
            // marks that header complete.
            Phone.TapAfter("A-41", "[checkbox] off");
            Assert.True(Invoice("A-41").TransactionComplete);

            Phone.TapAfter("B-41", "[button] Details");
            Assert.Contains("[button] Grocery Wholesale", Phone.Screen);
            int header = Invoice("B-41").HeaderId;
            // A line is written straight into the database so the delete below has a line to
            // remove along with its header.
            DALLocal.InsertUpdateItemLine(out string error, header, new TransactionItem { Barcode = "1", OrderNumber = "G2L" }, 0);
            Phone.Tap("[button] Delete");
            Phone.Tap("[button] Yes");
            Assert.DoesNotContain("B-41", Phone.Screen);
            Assert.Null(Invoice("B-41"));
            Assert.Empty(DALLocal.GetLineItemsForInvoice(out error, header, true));
        }

        [Fact]
        public void AScannedUpcNarrowsTheVendorsToThoseSellingIt()
        {
            Phone.Tap("[button] Add");
            Phone.Tap("Select Vendor");
            Assert.Contains("Snack Distributors", Phone.Screen);
            // After this scan Snack Distributors leaves the list while the two vendors selling the
            // item remain.
            Phone.Do("scan 074123002029");
            Assert.DoesNotContain("Snack Distributors", Phone.Screen);
            Assert.Contains("Valley Beverage", Phone.Screen);
            Assert.Contains("Grocery Wholesale", Phone.Screen);
        }

        [Fact]
        public void ScansAndFindsAddLinesAndTotals()
        {
            AddInvoice("Valley Beverage", "L-51");
            Phone.Tap("Line Items");

            Phone.Do("scan 074123001015");
            Assert.Contains("Name: Cola 12oz Can", Phone.Screen);
            // Two taps of + raise the quantity before Ok, and the invoice totals then read 19.20
            // cost and 60.00 retail.
            Phone.Tap("[button] +");
            Phone.Tap("[button] +");
            Phone.Tap("[button] Ok");
            Assert.Contains("Total Cost ¤19.20", Phone.Screen);
            Assert.Contains("Total Retail ¤60.00", Phone.Screen);

            // This code is more than one of the vendor's packages, BW24 and BW12 in RuleTests, so
            // a ListPick opens and Case-BW12 picks one.
            Phone.Do("scan 074123003033");
            Assert.StartsWith("== ListPick ==", Phone.Screen);
            Phone.Tap("Case-BW12");
            Assert.Contains("VendorItem: BW12", Phone.Screen);
            Phone.Back();

            Phone.Tap("Find");
            // Each Find is opened afresh and its switch tapped from off before the text is typed.
            Phone.Tap("[switch] off");
            Phone.Type("[entry]", "BEN");
            Assert.Contains("Name: Energy Drink 16oz", Phone.Screen);
            Phone.Tap("Find");
            Phone.Tap("[switch] off");
            Phone.Type("[entry]", "BC2L");
            // Quantity 2 is typed on the found line; the stored line then holds cost 10, price
            // 2.49 and extended retail 39.84.
            Phone.Type("Quantity:", "2");
            var cola = DALLocal.GetLineItemsForInvoice(out string error, Invoice("L-51").HeaderId, true).Single(l => l.OrderNumber == "BC2L");
            Assert.Equal((10m, 2.49m, 39.84m), (cola.Cost, cola.Price, cola.ExtendedRetail));
            Phone.Back();

            // Cola was added at the start, so scanning it again warns, and EDIT reopens the
            // existing line with its quantity entry showing 2.
            Phone.Do("scan 074123001015");
            Assert.Contains("Item already on this invoice", Phone.Screen);
            Phone.Tap("EDIT");
            Assert.Contains("[entry] 2", Phone.Screen);
        }

        [Fact]
        public void LineDetailChangesQuantityMovesBetweenLinesAndDeletes()
        {
            AddInvoice("Snack Distributors", "D-61");
            Phone.Tap("Line Items");
            Phone.Do("scan 033888001043");
            Phone.Tap("[button] +");
            Phone.Tap("[button] Ok");
            Phone.Do("scan 033888002057");
            Phone.Tap("[button] +");
            Phone.Tap("[button] +");
            Phone.Tap("[button] -");
            // The second item costs 21.60, so +, +, - leaves one unit at 21.60; after the unknown
            // scan one more + makes it 2 × 21.60 = 43.20.
            Assert.Contains("ExCost:\n11. 21.60", Phone.Screen);
            // A scan that finds nothing to add leaves the line's cost as it was.
            Phone.Do("scan 000000000017");
            // No declines adding the unknown item, so the line stays as it was.
            Phone.Tap("[button] No");
            Phone.Tap("[button] +");
            Assert.Contains("ExCost:\n11. 43.20", Phone.Screen);
            Phone.Tap("[button] -");
            // The arrows step to the previous and next line, and Delete then removes Candy Bar,
            // leaving only SC8.
            Phone.Tap("<-");
            Assert.Contains("Name: Potato Chips 8oz", Phone.Screen);
            Phone.Tap("->");
            Assert.Contains("Name: Candy Bar", Phone.Screen);
            Phone.Tap("[button] Delete");
            Phone.Tap("[button] Yes");
            int header = Invoice("D-61").HeaderId;
            Assert.Equal(new[] { "SC8" }, DALLocal.GetLineItemsForInvoice(out string error, header, true).Select(l => l.OrderNumber));
        }

        [Fact]
        public void AnItemNotInTheMasterIsAddedWithItsTotalsAndGp()
        {
            AddInvoice("Snack Distributors", "N-71");
            Phone.Tap("Line Items");
            // An unknown barcode plays the error sound; Yes opens AddItem with the barcode already
            // filled in.
            Phone.Do("scan 000000000017");
            Assert.True(Phone.Printed("[sound] error.wav"));
            Phone.Tap("[button] Yes");
            Assert.StartsWith("== AddItem ==", Phone.Screen);
            Assert.Contains("000000000017", Phone.Screen);
            Phone.Type("Name:", "Gum Pack");
            Phone.Type("PurchQty:", "10");
            // A field that fails the checks is told and the page stays open to mend it.
            Phone.Type("SellQty:", "0");
            Phone.Tap("[button] Ok");
            Assert.Contains("Sell Quantity cannot be zero.", Phone.Screen);
            // Cancel closes the message so the field can be mended.
            Phone.Tap("Cancel");
            Phone.Type("SellQty:", "1");
            Phone.Type("Cost:", "4");
            Phone.Type("Ret:", "0.80");
            Phone.Type(". Qty:", "1.5");
            // The entry goes from 1.5 to 2.5, so + adds one.
            Phone.Tap("[button] +");
            Assert.Contains("[entry] 2.5", Phone.Screen);
            Phone.Type(". Qty:", "3");
            // At quantity 3 the cost is 3 × 4 = 12.00, the retail 24.00 fits 3 × 10 × 0.80, and
            // the GP is (24 − 12) / 24 = 50.0%.
            Assert.Contains("¤12.00", Phone.Screen);
            Assert.Contains("¤24.00", Phone.Screen);
            Assert.Contains("50.0%", Phone.Screen);
            Phone.Tap("[button] Ok");

            var line = DALLocal.GetLineItemsForInvoice(out string error, Invoice("N-71").HeaderId, true).Single();
            Assert.Equal(("Gum Pack", "000000000017", 3m, true), (line.Name, line.Barcode, line.Quantity, line.NewItemFlag));
            Assert.Contains("Gum Pack", Phone.Screen);

            // Tapping the row reopens the line page, where a second unknown barcode is scanned and
            // added.
            Phone.Tap("[row]");
            Phone.Do("scan 000000000024");
            Phone.Tap("[button] Yes");
            Phone.Type("Name:", "Mint Tin");
            // PurchQty isn't typed here, so the SellQty of 2 and the extended retail of 6 checked
            // below rest on the PurchQty the page starts with.
            Phone.Type("SellQty:", "2");
            Phone.Type("Cost:", "1");
            Phone.Type("Ret:", "3");
            Phone.Type(". Qty:", "4");
            Phone.Tap("[button] Ok");
            Phone.Tap("[button] Ok");
            var mints = DALLocal.GetLineItemsForInvoice(out error, Invoice("N-71").HeaderId, true).Single(l => l.Name == "Mint Tin");
            Assert.Equal((2m, 6m), (mints.SellQty, mints.ExtendedRetail));
        }

        [Fact]
        public void CostAndPriceAreEditableOnlyWhereTheSettingsAllow()
        {
            AddInvoice("Snack Distributors", "S-81");
            Phone.Tap("Line Items");
            Phone.Do("scan 033888001043");
            // While the master allows cost changes, both cost and price are open entries.
            Assert.Contains("[entry] 18.0000", Phone.Screen);
            Assert.Contains("[entry] 2.99", Phone.Screen);
            Phone.Tap("[button] Ok");
            // Writing the master file directly changes the setting before the next scan reads it.
            using (var db = new SQLiteConnection(MasterDAL.DBFilePath))
            {
                db.Execute("UPDATE Settings SET AllowItemCostChange = 0");
            }
            // The finally block sets the setting back even if an assertion fails, so later tests
            // still find cost editable.
            try
            {
                Phone.Do("scan 033888002057");
                // Now only the cost entry is disabled; the price stays editable.
                Assert.Contains("[entry, disabled] 21.6000", Phone.Screen);
                Assert.Contains("[entry] 1.19", Phone.Screen);
            }
            finally
            {
                using (var db = new SQLiteConnection(MasterDAL.DBFilePath))
                {
                    db.Execute("UPDATE Settings SET AllowItemCostChange = 1");
                }
            }
        }
    }
}
