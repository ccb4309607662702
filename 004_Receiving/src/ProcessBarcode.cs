using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Receiving
{
    /// <summary>
    /// The lookups behind a scan or find on an invoice: the vendor's catalog for the barcode, the
    /// lines already on the invoice, and the questions asked when an item is missing or already
    /// there.
    /// </summary>
    public static class ProcessBarcode
    {
        public enum BarcodeStatus
        {
            OneFound,
            NoneFound,
            MultipleFound,
            Ignore
        }

        /// <summary>
        /// An empty barcode is ignored. Otherwise the vendor items of the package the barcode
        /// belongs to decide: none, one, or several packages to choose from; localFound holds the
        /// invoice lines already carrying the barcode.
        /// </summary>
        public static BarcodeStatus DetermineBarcodeStatus(string barcode, ObservableCollection<TransactionItem> lineItems, string vendorID,
            int transactionHeaderID, out List<TransactionItem> localFound, out List<VendorItem> vendorItemsFound)
        {
            localFound = new List<TransactionItem>();
            vendorItemsFound = new List<VendorItem>();
            if (string.IsNullOrWhiteSpace(barcode))
            {
                return BarcodeStatus.Ignore;
            }

            localFound = lineItems.Where(p => p.HeaderId == transactionHeaderID && p.Barcode == barcode).ToList();
            vendorItemsFound = MasterDAL.VendorItemsByBarcode(barcode, vendorID);
            if (vendorItemsFound.Count == 0)
            {
                return BarcodeStatus.NoneFound;
            }
            return vendorItemsFound.Count == 1 ? BarcodeStatus.OneFound : BarcodeStatus.MultipleFound;
        }

        /// <summary>
        /// A new line, quantity 0, with the vendor item's package, cost and price.
        /// </summary>
        public static TransactionItem BuildTransactionFromVendor(VendorItem vendorItem, string barcode, int transactionHeaderID)
        {
            return new TransactionItem
            {
                HeaderId = transactionHeaderID,
                VendorItemID = vendorItem.VendorItemID,
                Barcode = barcode,
                Name = vendorItem.Name,
                OrderNumber = vendorItem.OrderNumber,
                PurchaseQty = vendorItem.PurchaseQuantity,
                SellQty = vendorItem.SellQuantity,
                Cost = vendorItem.Cost,
                Price = vendorItem.Price,
                DeferredRebates = vendorItem.DeferredRebate
            };
        }

        /// <summary>
        /// True when the invoice already has a line for this order number and pack size.
        /// </summary>
        public static bool IsBarcodeLocal(string orderNumber, decimal purchaseQty, int transactionHeaderID, ObservableCollection<TransactionItem> lineItems,
            out ObservableCollection<TransactionItem> localFound)
        {
            localFound = lineItems.Where(p => p.HeaderId == transactionHeaderID && p.OrderNumber == orderNumber && p.PurchaseQty == purchaseQty).ToObservableCollection();
            return localFound.Any();
        }

        /// <summary>
        /// Shows the vendor order number as the code being handled and finds the invoice lines
        /// carrying it.
        /// </summary>
        public static bool IsVonSpecifiedLocal(Page caller, string von, Label barcodeFinished, string vendorID, ObservableCollection<TransactionItem> lineItems,
            out ObservableCollection<TransactionItem> localFound, int transactionHeaderID)
        {
            barcodeFinished.Text = von;
            localFound = lineItems.Where(p => p.HeaderId == transactionHeaderID && p.OrderNumber == von).ToObservableCollection();
            return localFound.Any();
        }

        /// <summary>
        /// Sounds the error; true only when the settings allow adding items and the user wants to.
        /// </summary>
        public static async Task<bool> HandleItemNotFound(string barcode, Page caller)
        {
            DependencyService.Get<IMessage>().PlayPain();
            if (!MainSettings.CurrentSettings.AllowItemAdd)
            {
                await caller.DisplayAlert("Item Not Found", barcode + " is not sold by this vendor.", "Ok");
                return false;
            }
            return await caller.DisplayAlert("Item Not Found", barcode + " is not sold by this vendor. Add it?", "Yes", "No");
        }

        /// <summary>
        /// Returns "EDIT" to change a line already on the invoice, "ADD" for another line, or the
        /// cancel text.
        /// </summary>
        public static Task<string> HandleLocalItemsFound(Page caller)
        {
            return caller.DisplayActionSheet("Item already on this invoice", "Cancel", null, "EDIT", "ADD");
        }
    }
}
