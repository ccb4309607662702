using SQLite;

namespace Receiving
{
    /// <summary>
    /// A company the signed-on user may work for; CompanyId is the back office's GUID.
    /// </summary>
    [Table("Company")]
    public class Company
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string CompanyId { get; set; }
        public string Name { get; set; }
    }
}
