/*
 * SQLite row mapping a barcode to a name, barcode type and selling quantity, keyed by an
 * auto-incremented Id.
 */
using SQLite;

namespace Receiving
{
    [Table("MasterBarcode")]
    public class MasterBarcode
    {

        [PrimaryKey, Unique, AutoIncrement]
        public int Id { get; set; }
        public string BarCode { get; set; }
        public string Name { get; set; }
        public string BarCodeType { get; set; }
        public int SellingQuantity { get; set; }
    }
}
