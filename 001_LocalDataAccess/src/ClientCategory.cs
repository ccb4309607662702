/*
 * A SQLite row that ties a client number and store name to one category, keyed by auto-incremented
 * ID.
 */
using SQLite;

namespace LocalDataAccess
{
    public class ClientCategory
    {
        [PrimaryKey, AutoIncrement, Unique]
        public int ID { get; set; }

        public string ClientNumber { get; set; }
        public string StoreName { get; set; }
        public string Category { get; set; }
    }
}
