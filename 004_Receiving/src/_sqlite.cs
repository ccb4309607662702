/*
 * Declares the sqlite-net table classes for the receiving data: settings flags, vendors, item
 * packages, vendor items, lottery instant games, a database version and stores. It also declares
 * four transaction tables, for headers, items, price changes and package counts. Each class maps
 * to the table named in its Table attribute, and its public properties become columns. The
 * transaction classes derive from BaseViewModel, so the same objects that are saved and loaded can
 * also be bound to the UI and raise change notifications from their setters. Only the four
 * transaction classes and Store declare an auto-increment primary key; the other tables carry no
 * key attribute.
 */
using System;

namespace Receiving
{
	#region TABLES
	/// <summary>
	/// Settings table
	/// </summary>
	[SQLite.Table("Settings")]
	public class Settings
	{
		/// <summary>
		/// Without a primary key, sqlite-net's Update and Delete by object cannot target a Settings
		/// row, as with the other key-less tables in this file; DeleteAll and Insert still work.
		/// </summary>
		public bool ShiftRequired { get; set; }
		/// <summary>
		/// No range is enforced, so zero or negative values are stored as given.
		/// </summary>
		public int ShiftsPerDay { get; set; }
		public bool InvoiceTotalRequired { get; set; }
		public bool AllowItemCostChange { get; set; }
		public bool AllowItemPriceChange { get; set; }
		public bool LotteryActivateOnReceipt { get; set; }
		public bool AllowItemAdd { get; set; }
		public bool LotteryEnabled { get; set; }
		public bool LotteryCountEnabled { get; set; }
	}

	/// <summary>
	/// Receiving Vendors Table 
	/// </summary>
	[SQLite.Table("Vendor")]
	public class Vendor
	{
		/// <summary>
		/// VendorID is an ordinary string column with no Unique attribute, so the table accepts
		/// duplicate vendor ids.
		/// </summary>
		public string VendorID { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }		
		public bool IsAuthorized { get; set; }
	}

	/// <summary>
	/// Item package table
	/// </summary>
	[SQLite.Table("ItemPkg")]
	public class ItemPkg
	{
		public string ItemPkgID { get; set; }
		public string ItemID { get; set; }
		public string Barcode { get; set; }
		public string Modifier { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// sqlite-net stores decimal properties as floating-point columns and reads them back
		/// through double; this holds for every decimal in these tables.
		/// </summary>
		public decimal SellQuantity { get; set; }
		public string Package { get; set; }
		public decimal Cost { get; set; }
		public decimal Price { get; set; }
		public bool InactiveFlag { get; set; }
		public string Category { get; set; }
		/// <summary>
		/// GP is text here, while TransactionItem.GP and TransactionItemPkgCount.GP are decimal, so
		/// copying it across needs a conversion that can fail on non-numeric text.
		/// </summary>
		public string GP { get; set; }
	}

	/// <summary>
	/// Vendor Item table
	/// </summary>
	[SQLite.Table("VendorItem")]
	public class VendorItem
	{
		public string VendorItemID { get; set; }
		public string ItemID { get; set; }
		/// <summary>
		/// VendorID and ItemID share names and types with the ids in Vendor and ItemPkg; nothing
		/// here enforces that link.
		/// </summary>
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
		/// <summary>
		/// Default is an SQL keyword, which still works as a column name because sqlite-net quotes
		/// column names when it creates the table.
		/// </summary>
		public bool Default { get; set; }
	}

	[SQLite.Table("LotteryInstantGame")]
	public class LotteryInstantGame
	{
		public string LotteryInstantGameID { get; set; }
		/// <summary>
		/// Number is text, so leading zeros are kept as entered.
		/// </summary>
		public string Number { get; set; }
		public string Name { get; set; }
		public decimal TicketPrice { get; set; }
		public bool IsAuthorized { get; set; }
	}

	/// <summary>
	/// Database version table
	/// </summary>
	[SQLite.Table("Version")]
	public class Version
	{
		/// <summary>
		/// Inside namespace Receiving the name Version means this class, not System.Version, even
		/// though this file uses System.
		/// </summary>
		public decimal VersionNumber { get; set; }
	}

	/// <summary>
	/// Transaction Header table
	/// </summary>
	[SQLite.Table("TransactionHeader")]
	public class TransactionHeader : BaseViewModel
	{
		/// <summary>
		/// sqlite-net maps properties, not fields, so these backing fields are not columns
		/// themselves.
		/// </summary>
		private int _shiftNumber;
		private string _invoiceNumber;
		private string _vendorID;
		private decimal _invoiceTotal;
		private decimal _posSales;
		/// <summary>
		/// This field is public but still not a column; writing it directly skips the DateEntered
		/// change notification.
		/// </summary>
		public string _dateEntered;
		private bool _transactionComplete;
		private string _vendorName;

		/// <summary>
		/// On Insert sqlite-net writes the new auto-increment value back into HeaderId, so child
		/// rows can use it only after the header has been inserted.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.Unique, SQLite.AutoIncrement]
		public int HeaderId { get; set; }
		public string TransactionType { get; set; }
		/// <summary>
		/// These setters notify only when the value actually changes; assigning 2 to a ShiftNumber
		/// that is already 2 raises nothing.
		/// </summary>
		public int ShiftNumber { get => _shiftNumber; set { if (_shiftNumber != value) { _shiftNumber = value; NotifyPropertyChanged("ShiftNumber"); } } }
		public string InvoiceNumber { get => _invoiceNumber; set { if (_invoiceNumber != value) { _invoiceNumber = value; NotifyPropertyChanged("InvoiceNumber"); } } }
		public string VendorID { get => _vendorID; set { if (_vendorID != value) { _vendorID = value; NotifyPropertyChanged("VendorID"); } } }
		public decimal InvoiceTotal { get => _invoiceTotal; set { if (_invoiceTotal != value) { _invoiceTotal = value; NotifyPropertyChanged("InvoiceTotal"); } } }
		public decimal POSSales { get => _posSales; set { if (_posSales != value) { _posSales = value; NotifyPropertyChanged("POSSales"); } } }
		/// <summary>
		/// The date is kept as a string; no format is checked here.
		/// </summary>
		public string DateEntered { get => _dateEntered; set { if (_dateEntered != value) { _dateEntered = value; NotifyPropertyChanged("DateEntered"); } } }
		public bool TransactionComplete { get => _transactionComplete; set { if (_transactionComplete != value) { _transactionComplete = value; NotifyPropertyChanged("TransactionComplete"); } } }
		public string VendorName { get => _vendorName; set { if (_vendorName != value) { _vendorName = value; NotifyPropertyChanged("VendorName"); } } }
	}

	/// <summary>
	/// Transactione Item table
	/// </summary>
	[SQLite.Table("TransactionItem")]
	public class TransactionItem : BaseViewModel
	{
		private int _headerId;
		private int _sequence;
		private string _vendorItemId;
		private string _barcode;
		private decimal _quantity;
		private decimal _price;
		private bool _priceChangeFlag;
		private decimal _cost;
		private bool _costChangeFlag;
		private decimal _extendedCost;
		private decimal _extendedRetail;
		private string _lotteryInstantGameId;
		private string _lotteryInstantGameNumber;
		private string _lotteryInstantGamePackNumber;
		private string _lotteryInstantGameTicketNumber;
		private bool _uploaded;
		private bool _newItemFlag;
		private decimal _sellQty;
		private string _name;
		private string _orderNumber;
		private decimal _purchaseQty;
		private decimal _gp;
		private string _newQuantityToAdd;
		private int _id;
		private decimal _deferredRebates;

		/// <summary>
		/// Unlike TransactionHeader, every setter here notifies on each assignment, even of the
		/// same value. That includes the assignments sqlite-net makes when it loads a row.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.Unique, SQLite.AutoIncrement]
		public int Id { get => _id; set { _id = value; NotifyPropertyChanged("Id"); } }
		public int Sequence { get => _sequence; set { _sequence = value; NotifyPropertyChanged("Sequence"); } }
		/// <summary>
		/// HeaderId matches TransactionHeader.HeaderId by name and type; nothing in the table
		/// enforces the link.
		/// </summary>
		public int HeaderId { get => _headerId; set { _headerId = value; NotifyPropertyChanged("HeaderId"); } }
		public string VendorItemID { get => _vendorItemId; set { _vendorItemId = value; NotifyPropertyChanged("VendorItemID"); } }
		public string Barcode { get => _barcode; set { _barcode = value; NotifyPropertyChanged("Barcode"); } }
		public decimal Quantity { get => _quantity; set { _quantity = value; NotifyPropertyChanged("Quantity"); } }
		public decimal Price { get => _price; set { _price = value; NotifyPropertyChanged("Price"); } }
		public bool PriceChangeFlag { get => _priceChangeFlag; set { _priceChangeFlag = value; NotifyPropertyChanged("PriceChangeFlag"); } }
		public decimal Cost { get => _cost; set { _cost = value; NotifyPropertyChanged("Cost"); } }
		public bool CostChangeFlag { get => _costChangeFlag; set { _costChangeFlag = value; NotifyPropertyChanged("CostChangeFlag"); } }
		/// <summary>
		/// ExtendedCost and ExtendedRetail are stored values; nothing here recomputes them when
		/// Quantity, Cost or Price change.
		/// </summary>
		public decimal ExtendedCost { get => _extendedCost; set { _extendedCost = value; NotifyPropertyChanged("ExtendedCost"); } }
		public decimal ExtendedRetail { get => _extendedRetail; set { _extendedRetail = value; NotifyPropertyChanged("ExtendedRetail"); } }
		public string LotteryInstantGameID { get => _lotteryInstantGameId; set { _lotteryInstantGameId = value; NotifyPropertyChanged("LotteryInstantGameID"); } }
		public string LotteryInstantGameNumber { get => _lotteryInstantGameNumber; set { _lotteryInstantGameNumber = value; NotifyPropertyChanged("LotteryInstantGameNumber"); } }
		public string LotteryInstantGamePackNumber { get => _lotteryInstantGamePackNumber; set { _lotteryInstantGamePackNumber = value; NotifyPropertyChanged("LotteryInstantGamePackNumber"); } }
		public string LotteryInstantGameTicketNumber { get => _lotteryInstantGameTicketNumber; set { _lotteryInstantGameTicketNumber = value; NotifyPropertyChanged("LotteryInstantGameTicketNumber"); } }
		public bool Uploaded { get => _uploaded; set { _uploaded = value; NotifyPropertyChanged("Uploaded"); } }
		public bool NewItemFlag { get => _newItemFlag; set { _newItemFlag = value; NotifyPropertyChanged("NewItemFlag"); } }
		public decimal SellQty { get => _sellQty; set { _sellQty = value; NotifyPropertyChanged("SellQty"); } }
		public string Name { get => _name; set { _name = value; NotifyPropertyChanged("Name"); } }
		public string OrderNumber { get => _orderNumber; set { _orderNumber = value; NotifyPropertyChanged("OrderNumber"); } }
		public decimal PurchaseQty { get => _purchaseQty; set { _purchaseQty = value; NotifyPropertyChanged("PurchaseQty"); } }
		public decimal GP { get => _gp; set { _gp = value; NotifyPropertyChanged("GP"); } }
		/// <summary>
		/// Raw text with no validation here, so it may be empty or non-numeric.
		/// </summary>
		public string NewQuantityToAdd { get => _newQuantityToAdd; set { _newQuantityToAdd = value; NotifyPropertyChanged("NewQuantityToAdd"); } }
		/// <summary>
		/// Ignore keeps DeferredRebates out of the table, so it exists only in memory and reads as
		/// 0 on every object loaded from the database.
		/// </summary>
		[SQLite.Ignore]
		public decimal DeferredRebates { get => _deferredRebates; set { _deferredRebates = value; NotifyPropertyChanged("DeferredRebates"); } }
    }

	/// <summary>
	/// Transaction Price Change table
	/// </summary>
	[SQLite.Table("TransactionPriceChange")]
	public class TransactionPriceChange : BaseViewModel
	{
		private int _id;
		private int _headerId;
		private string _itemPkgID;
		private decimal _price;

		[SQLite.PrimaryKey, SQLite.AutoIncrement, SQLite.Unique]
		public int Id { get => _id; set { _id = value; NotifyPropertyChanged("Id"); } }
		/// <summary>
		/// No Unique attribute covers HeaderId with ItemPkgID, so several price rows for the same
		/// header and package can coexist.
		/// </summary>
		public int HeaderId { get => _headerId; set { _headerId = value; NotifyPropertyChanged("HeaderId"); } }
		public string ItemPkgID { get => _itemPkgID; set { _itemPkgID = value; NotifyPropertyChanged("ItemPkgID"); } }
		public decimal Price { get => _price; set { _price = value; NotifyPropertyChanged("Price"); } }
    }

	/// <summary>
	/// Transaction Item Package Count Table
	/// </summary>
	[SQLite.Table("TransactionItemPkgCount")]
	public class TransactionItemPkgCount : BaseViewModel
	{
		private int _id;
		private string _itemPkgID;
		private int _headerId;
		private string _barcode;
		private decimal _count;
		private decimal _price;
		private decimal _cost;
		private decimal _sellQty;
		private string _name;
		private string _package;
		private decimal _purchaseQty;
		private decimal _gp;
		private string _newQuantityToAdd;

		[SQLite.PrimaryKey, SQLite.Unique, SQLite.AutoIncrement]
		public int Id { get => _id; set { _id = value; NotifyPropertyChanged("Id"); } }
		public int HeaderId { get => _headerId; set { _headerId = value; NotifyPropertyChanged("HeaderId"); } }
		public string ItemPkgID { get => _itemPkgID; set { _itemPkgID = value; NotifyPropertyChanged("ItemPkgID"); } }
		public string Package { get => _package; set { _package = value; NotifyPropertyChanged("Package"); } }
		public string Barcode { get => _barcode; set { _barcode = value; NotifyPropertyChanged("Barcode"); } }
		/// <summary>
		/// Count is decimal, so fractional counts such as 1.5 are accepted.
		/// </summary>
		public decimal Count { get => _count; set { _count = value; NotifyPropertyChanged("Count"); } }
		/// <summary>
		/// Uploaded is a plain auto-property, so unlike the other properties here it raises no
		/// change notification; it is still a column.
		/// </summary>
		public bool Uploaded { get; set; }
		public string NewQuantityToAdd { get => _newQuantityToAdd; set { _newQuantityToAdd = value; NotifyPropertyChanged("NewQuantityToAdd"); } }
		public decimal Cost { get => _cost; set { _cost = value; NotifyPropertyChanged("Cost"); } }
		public decimal GP { get => _gp; set { _gp = value; NotifyPropertyChanged("GP"); } }
		public string Name { get => _name; set { _name = value; NotifyPropertyChanged("Name");  } }
		public decimal Price { get => _price; set { _price = value; NotifyPropertyChanged("Price"); } }
		public decimal PurchaseQty { get => _purchaseQty; set { _purchaseQty = value; NotifyPropertyChanged("PurchaseQty"); } }
		public decimal SellQty { get => _sellQty; set { _sellQty = value; NotifyPropertyChanged("SellQty"); } }
    }

	/// <summary>
	/// Receiving Stores Table 
	/// </summary>
	[SQLite.Table("Store")]
	public class Store
	{
		/// <summary>
		/// Id is the generated row key; StoreID is a separate text value with no Unique attribute,
		/// so two rows may share it.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.Unique, SQLite.AutoIncrement]
		public int Id { get; set; }
		public string StoreID { get; set; }
		public string Name { get; set; }
		public string CompanyID { get; set; }
	}

    #endregion TABLES
}
