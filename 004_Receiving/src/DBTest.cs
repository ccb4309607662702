/*
 * Builds in-memory sample data: one transaction header and two vendors, held in static observable
 * collections. SetupData fills both only while TransactionHeaders is null, so repeated calls keep
 * the existing collections and any changes to them. The header's VendorID matches the first
 * vendor's.
 */
using System.Collections.ObjectModel;

namespace Receiving
{
    public class DBTest
    {

        public static ObservableCollection<TransactionHeader> TransactionHeaders;

        public static ObservableCollection<Vendor> Vendors;

        public static void SetupData()
        {
            if (TransactionHeaders == null)
            {
                TransactionHeaders = new ObservableCollection<TransactionHeader>();

                TransactionHeaders.Add(new TransactionHeader
                {
                    InvoiceNumber = "1",
                    InvoiceTotal = 100.00m,
                    POSSales = 123.00m,
                    ShiftNumber = 1,
                    HeaderId = 1,
                    TransactionType = "Sales",
                    VendorID = "Vendor1"
                }); 


                // Vendors is created inside the same null check, so it stays null if
                // TransactionHeaders was assigned elsewhere first.
                Vendors = new ObservableCollection<Vendor>();
                Vendors.Add(new Vendor
                {
                    VendorID = "Vendor1",
                    Code = "V1",
                    Name = "MR Williams",
                    IsAuthorized = true
                });
                Vendors.Add(new Vendor
                {
                    VendorID = "Vendor2",
                    Code = "V2",
                    Name = "Hackney",
                    IsAuthorized = true
                });
            }
        }
    }
}
