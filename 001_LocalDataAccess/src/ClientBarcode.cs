/*
 * Maps one SQLite table row holding a client's barcode entry, with store, vendor, price and
 * quantity values as plain properties; only Retail raises a change event when set.
 */
using SQLite;

namespace LocalDataAccess
{
    public class ClientBarcode
    {
        private string _retail;

        /// <summary>
        /// SQLite fills ID on insert because of AutoIncrement, so a new row needs no ID set first.
        /// </summary>
        [PrimaryKey, AutoIncrement, Unique]
        public int ID { get; set; }

        public string ClientNumber { get; set; }
        public string StoreName { get; set; }
        public string VendorCode {get;set;}
        public string BarCode { get; set; }
        public string BarcodeType { get; set; }
        public string Von { get; set; }
        public string Category { get; set; }

        public string Name { get; set; }

        public string Retail
        {
            set
            {
                _retail = value;
                OnPropertyChanged("Retail");
            }
            get
            {
                return _retail;
            }
        }

        public string Cost { get; set; }
        /// <summary>
        /// Nullable, so an unknown quantity is stored as NULL instead of zero.
        /// </summary>
        public int? PurchaseQty { get; set; }

        public string PurchaseDesc { get; set; }

        public int? SellingQuantity { get; set; }
        public string SellDescription{ get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the event is null, so raising is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
