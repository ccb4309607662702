/*
 * SQLite row pairing a barcode and modifier with a name, keyed by an auto-incremented Id.
 */
using SQLite;

namespace Receiving
{
    [Table("SimpleItemPkg")]
    public class SimpleItemPkg
    {

        [PrimaryKey, Unique, AutoIncrement]
        public int Id { get; set; }
        public string barcode { get; set; }
        public string modifier { get; set; }
        public string name { get; set; }
    }
}
