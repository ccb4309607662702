using SQLite;

namespace Receiving
{
    /// <summary>
    /// One simple count per store and barcode; NewQuantityToAdd holds the text being entered.
    /// </summary>
    [Table("SimplePhysicalCountData")]
    public class SimplePhysicalCountData
    {
        [PrimaryKey, Unique, AutoIncrement]
        public int Id { get; set; }
        public string StoreID { get; set; }
        public string Barcode { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public string NewQuantityToAdd { get; set; }
    }
}
