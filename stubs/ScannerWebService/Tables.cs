// Stand-in for the back office's web service: the master tables it sends (as the app's _sqlite.cs
// declares them) and the sample data folder's layout.
using System.Collections.Generic;
using SQLite;

namespace ScannerWebService
{
    /// <summary>
    /// Declares the row types BuildMaster writes as SQLite tables, plus BackOffice, User and
    /// Company, the shape backoffice.json is read into. Only Store declares a key, an
    /// auto-incremented Id; the other tables declare no primary key.
    /// </summary>
    [Table("Settings")]
    public class Settings
    {
        public bool ShiftRequired { get; set; }
        public int ShiftsPerDay { get; set; }
        public bool InvoiceTotalRequired { get; set; }
        public bool AllowItemCostChange { get; set; }
        public bool AllowItemPriceChange { get; set; }
        public bool LotteryActivateOnReceipt { get; set; }
        public bool AllowItemAdd { get; set; }
        public bool LotteryEnabled { get; set; }
        public bool LotteryCountEnabled { get; set; }
    }

    [Table("Vendor")]
    public class Vendor
    {
        public string VendorID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsAuthorized { get; set; }
    }

    [Table("ItemPkg")]
    public class ItemPkg
    {
        public string ItemPkgID { get; set; }
        public string ItemID { get; set; }
        public string Barcode { get; set; }
        public string Modifier { get; set; }
        public string Name { get; set; }
        public decimal SellQuantity { get; set; }
        public string Package { get; set; }
        public decimal Cost { get; set; }
        public decimal Price { get; set; }
        public bool InactiveFlag { get; set; }
        public string Category { get; set; }
        public string GP { get; set; }
    }

    [Table("VendorItem")]
    public class VendorItem
    {
        public string VendorItemID { get; set; }
        public string ItemID { get; set; }
        public string VendorID { get; set; }
        public string Name { get; set; }
        public string OrderNumber { get; set; }
        public string Package { get; set; }
        public decimal PurchaseQuantity { get; set; }
        public decimal Cost { get; set; }
        public decimal ImmediateRebate { get; set; }
        public decimal DeferredRebate { get; set; }
        public decimal SellQuantity { get; set; }
        public decimal Price { get; set; }
        public bool Default { get; set; }
    }

    [Table("LotteryInstantGame")]
    public class LotteryInstantGame
    {
        public string LotteryInstantGameID { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public decimal TicketPrice { get; set; }
        public bool IsAuthorized { get; set; }
    }

    [Table("Version")]
    public class Version
    {
        public decimal VersionNumber { get; set; }
    }

    [Table("Store")]
    public class Store
    {
        [PrimaryKey, Unique, AutoIncrement]
        public int Id { get; set; }
        public string StoreID { get; set; }
        public string Name { get; set; }
        public string CompanyID { get; set; }
    }

    /// <summary>Data/backoffice.json: the users and, per company, its stores and pricebook.</summary>
    public class BackOffice
    {
        public List<User> Users { get; set; }
        public List<Company> Companies { get; set; }
    }

    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserID { get; set; }
        public List<string> Companies { get; set; }
    }

    public class Company
    {
        public string CompanyId { get; set; }
        public string Name { get; set; }
        public decimal Version { get; set; }
        public Settings Settings { get; set; }
        public List<Store> Stores { get; set; }
        public List<Vendor> Vendors { get; set; }
        public List<ItemPkg> Items { get; set; }
        public List<VendorItem> VendorItems { get; set; }
        public List<LotteryInstantGame> LotteryGames { get; set; }
    }
}
