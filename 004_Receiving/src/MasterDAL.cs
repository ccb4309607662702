/*
 * Wraps the SQLite file named by MasterName behind static lookup, seed and maintenance methods for
 * item packages keyed by barcode, vendors and their order items, stores, lottery games, settings
 * and a version row. Each method resolves the file through DBFilePath, which asks the platform
 * IFileIO service for the path once and caches it, then opens its own short-lived SQLite-net
 * connection. Most methods call CreateTable before querying, so a new or partial file gives empty
 * results instead of missing-table errors. Barcodes resolve to an ItemPkg, whose ItemID links to
 * VendorItem rows and, through their VendorID, to Vendor rows. Many lookups catch failures and
 * return an empty result, with an error message or a background log entry, while OverwriteDB swaps
 * in a whole new file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using SQLite;

namespace Receiving
{
    /// <summary>
    /// Holds no state except the cached database path, so every call stands alone. The SQLite-net
    /// connections opened in each method are disposed when the method returns.
    /// </summary>
    public static class MasterDAL
    {
        /// <summary>
        /// File name handed to the platform's GetDatabasePath to build the full path of this
        /// database.
        /// </summary>
        public const String MasterName = "Receiving.sqlite";

        /// <summary>
        /// Cache behind DBFilePath. It stays null or empty until the first read or an explicit set.
        /// </summary>
        static String _dbFilePath;

        /// <summary>
        /// Reads through DBFilePath, whose getter already resolves and caches the path. The lookup
        /// here runs again only if that getter still hands back null or empty.
        /// </summary>
        static string DbPathMaster
        {
            get
            {
                if (String.IsNullOrEmpty(DBFilePath))
                {
                    DBFilePath = DependencyService.Get<IFileIO>().GetDatabasePath(MasterName);
                }
                return DBFilePath;
            }
        }

        /// <summary>
        /// Path used by every query method in this class. The first read calls the IFileIO
        /// dependency and caches the result. Setting null or empty makes the next read resolve the
        /// path again from the platform, and any other value overrides the platform path for later
        /// calls.
        /// </summary>
        public static string DBFilePath
        {
            get
            {
                if (String.IsNullOrEmpty(_dbFilePath))
                {
                    _dbFilePath = DependencyService.Get<IFileIO>().GetDatabasePath(MasterName);
                }
                return _dbFilePath;
            }
            set
            {
                _dbFilePath = value;
            }
        }


        /// <summary>
        /// Checks only that the file is there, not that it holds any tables. Reading DBFilePath
        /// here may resolve and cache the path as a side effect.
        /// </summary>
        public static Boolean MasterExists()
        {
            IFileIO _fileIO = DependencyService.Get<IFileIO>();
            if (_fileIO.FileExists(DBFilePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the VersionNumber of the first Version row, or 0. Because 0 also comes back on
        /// failure, callers must tell the cases apart by ErrorMessage: it is empty on success
        /// (including an empty table) and holds the exception text on failure.
        /// </summary>
        public static decimal GetVersion(out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    // Creating the table first means an empty or new file gives 0 instead of
                    // throwing on a missing table.
                    conn.CreateTable<Version>();

                    // The whole Version table is loaded, and only the first row in SQLite's return
                    // order is used.
                    ObservableCollection<Version> Items = new ObservableCollection<Version>(conn.Table<Version>().Select(p => p));

                    ErrorMessage = "";

                    if (Items.Any())
                    {
                        return Items.First().VersionNumber;
                    }

                    return 0;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return 0;
            }
        }


        /// <summary>
        /// Empties the four lookup tables while leaving Settings, Store, Version and SimpleItemPkg
        /// untouched. There is no try block, so a failure propagates to the caller. The deletes run
        /// one by one outside a transaction, so if a later one fails, the earlier ones stay done.
        /// </summary>
        public static void ClearMasterRecords()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                // Each table is created first so that the DELETE statements below never hit a
                // missing table on a fresh file.
                conn.CreateTable<ItemPkg>();
                conn.CreateTable<VendorItem>();
                conn.CreateTable<Vendor>();
                conn.CreateTable<LotteryInstantGame>();
                conn.Execute("DELETE FROM ItemPkg");
                conn.Execute("DELETE FROM VendorItem");
                conn.Execute("DELETE FROM Vendor");
                conn.Execute("DELETE FROM LotteryInstantGame");
            }
        }

        /// <summary>
        /// Empties ItemPkg only. The table is created first so the DELETE also succeeds on a file
        /// that never had it.
        /// </summary>
        public static void removeItemPkgData()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<ItemPkg>();
                conn.Execute("DELETE FROM ItemPkg");
            }

        }


        /// <summary>
        /// Inserts one package and reports success as a Boolean. Any insert error, such as a
        /// constraint violation, is swallowed into false with no message or log.
        /// </summary>
        public static Boolean AddTestItemPkgData(ItemPkg newPackage)
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<ItemPkg>();

                try
                {

                    conn.Insert(newPackage);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Seeds three packages that share one barcode and differ in SellQuantity (1, 6 and 24) and
        /// Package. This lets barcode lookups that return several rows, such as ItemPkgsByBarcode,
        /// produce each, pack and case in that order. The first and third rows share one ItemID and
        /// the second uses another.
        /// </summary>
        public static Boolean AddMultiplePkgTypeBarcodes()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<ItemPkg>();

                try
                {
                    //Remove any one in there already
                    conn.Execute("DELETE FROM ItemPkg Where Barcode = '009138261024'");

                    // One instance is reused for all three rows. Each Insert writes the object's
                    // current field values, so each call adds a separate row. There is no
                    // transaction: if a later insert throws, the earlier rows stay and the method
                    // returns false.
                    ItemPkg newPackage = new ItemPkg();
                    newPackage.ItemPkgID = "9653";
                    newPackage.ItemID = "1111111";
                    newPackage.Barcode = "009138261024";
                    newPackage.Modifier = "0";
                    newPackage.Name = "Gummy Bears Package Each";
                    newPackage.SellQuantity = 1;
                    newPackage.Package = "each";
                    newPackage.Cost = (decimal)1.29;
                    newPackage.Price = (decimal)1.89;
                    conn.Insert(newPackage);

                    newPackage.ItemPkgID = "9654";
                    newPackage.ItemID = "2222222";
                    newPackage.Barcode = "009138261024";
                    newPackage.Modifier = "0";
                    newPackage.SellQuantity = 6;
                    newPackage.Name = "Gummy Bears Package Pack";
                    newPackage.Package = "pack";
                    newPackage.Cost = (decimal)6.29;
                    newPackage.Price = (decimal)8.89;
                    conn.Insert(newPackage);

                    newPackage.ItemPkgID = "9655";
                    newPackage.ItemID = "1111111";
                    newPackage.Barcode = "009138261024";
                    newPackage.Modifier = "0";
                    newPackage.SellQuantity = 24;
                    newPackage.Name = "Gummy Bears Package Case";
                    newPackage.Package = "case";
                    newPackage.Cost = (decimal)12.29;
                    newPackage.Price = (decimal)15.89;
                    conn.Insert(newPackage);





                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Seeds four packages without clearing the table first. SellQuantity is never assigned, so
        /// every row keeps whatever SellQuantity a new ItemPkg instance starts with. The second and
        /// third rows share ItemID "2222222", giving one item with a carton and a pack package
        /// under different barcodes.
        /// </summary>
        public static Boolean AddSampleItemPkgData()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<ItemPkg>();

                try
                {

                    ItemPkg newPackage = new ItemPkg();
                    newPackage.ItemPkgID = "1";
                    newPackage.ItemID = "1111111";
                    newPackage.Barcode = "049000050110";
                    newPackage.Modifier = "0";
                    newPackage.Name = "Coke DT 2LT";
                    newPackage.Package = "each";
                    newPackage.Cost = (decimal)1.29;
                    newPackage.Price = (decimal)1.89;
                    conn.Insert(newPackage);

                    newPackage.ItemPkgID = "2";
                    newPackage.ItemID = "2222222";
                    newPackage.Barcode = "08200136305";
                    newPackage.Modifier = "0";
                    newPackage.Name = "Marlboro BP 100 Box";
                    newPackage.Package = "carton";
                    newPackage.Cost = (decimal)38.76;
                    newPackage.Price = (decimal)50.98;
                    conn.Insert(newPackage);

                    newPackage.ItemPkgID = "3";
                    newPackage.ItemID = "2222222";
                    newPackage.Barcode = "0928200003621";
                    newPackage.Modifier = "0";
                    newPackage.Name = "Marlboro BP 100";
                    newPackage.Package = "pack";
                    newPackage.Cost = (decimal)3.76;
                    newPackage.Price = (decimal)5.65;
                    conn.Insert(newPackage);

                    newPackage.ItemPkgID = "4";
                    newPackage.ItemID = "3333333";
                    newPackage.Barcode = "012300197403";
                    newPackage.Modifier = "0";
                    newPackage.Name = "Camel BP Crunch";
                    newPackage.Package = "carton";
                    newPackage.Cost = (decimal)37.76;
                    newPackage.Price = (decimal)48.53;
                    conn.Insert(newPackage);




                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Unlike the other clear methods, this one does not create the table first. On a file
        /// without a VendorItem table, the DELETE throws to the caller.
        /// </summary>
        public static void RemoveVendorItemdata()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.Execute("DELETE FROM VendorItem");
            }
        }


        /// <summary>
        /// Clears SimpleItemPkg through ClearSimpleItemPkgTable's own async connection, then
        /// inserts six rows through the synchronous connection opened here. The clear step also
        /// creates the table, which is why no CreateTable call precedes the inserts. The method
        /// returns false when the clear reports failure or when any insert throws; rows inserted
        /// before the throw remain.
        /// </summary>
        public static async Task<bool> AddSampleSimpleItemPkgData()
        {
            using (var db = new SQLiteConnection(DBFilePath))
            {
                // The await is inside the using block, so the synchronous connection stays open
                // while the clear runs on a separate async connection to the same file.
                bool success = await ClearSimpleItemPkgTable();
                if (success)
                {

                    try
                    {

                        // The same instance is reused, and each Insert records its current
                        // barcode, name and modifier as a new row.
                        SimpleItemPkg newPackage = new SimpleItemPkg();

                        newPackage.barcode = "786162002969";
                        newPackage.name = "Vitamin Water Zero XX 20OZ";
                        newPackage.modifier = "";
                        db.Insert(newPackage);

                        newPackage.barcode = "811620020633";
                        newPackage.name = "Core Pwr Elite Choc 14OZ";
                        newPackage.modifier = "";
                        db.Insert(newPackage);

                        newPackage.barcode = "049000003710";
                        newPackage.name = "Powerade Fruit Punch 20Oz";
                        newPackage.modifier = "";
                        db.Insert(newPackage);

                        newPackage.barcode = "049000050141";
                        newPackage.name = "Coke Zero 2L";
                        newPackage.modifier = "";
                        db.Insert(newPackage);

                        newPackage.barcode = "883315000121";
                        newPackage.name = "Tum E Yummies Berry licious Watermelon 10 1OZ";
                        newPackage.modifier = "";
                        db.Insert(newPackage);

                        newPackage.barcode = "049000013856";
                        newPackage.name = "Coke 15Pk";
                        newPackage.modifier = "";
                        db.Insert(newPackage);

                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            return false;

        }



        /// <summary>
        /// Seeds four vendor items, all under the caller's vendorID and all with Default set to
        /// true. Their ItemIDs match the packages from AddSampleItemPkgData, so ItemID "2222222"
        /// gets two vendor items, a carton bought one at a time and a pack bought ten at a time.
        /// With both marked Default, VendorItemsByItemID lists the pack first because it sorts by
        /// PurchaseQuantity descending.
        /// </summary>
        public static Boolean AddSampleVendorItemData(string vendorID)
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<VendorItem>();

                try
                {

                    // One object is reused, and each Insert writes its current values as a
                    // separate row. An insert failure returns false but keeps the rows already
                    // written.
                    VendorItem newPackage = new VendorItem();

                    //VendorItemID           
                    newPackage.VendorItemID = "1111111";
                    //VendorID            
                    newPackage.VendorID = vendorID;
                    //OrderNumber         
                    newPackage.OrderNumber = "VON111111";
                    //Cost                
                    newPackage.Cost = (decimal)9.99;
                    //Price               
                    newPackage.Price = (decimal)11.11;
                    //ItemID              
                    newPackage.ItemID = "1111111";
                    // Default             
                    newPackage.Default = true;
                    //ImmediateRebate
                    newPackage.ImmediateRebate = 0;
                    //DeferredRebate      
                    newPackage.DeferredRebate = 0;
                    //Package             
                    newPackage.Package = "each";
                    //PurchaseQuantity    
                    newPackage.PurchaseQuantity = 4;
                    //SellQuantity        
                    newPackage.SellQuantity = 1;
                    //Name

                    newPackage.Name = "Coke DT 2Liter";


                    conn.Insert(newPackage);

                    //VendorItemID           
                    newPackage.VendorItemID = "22222222";
                    //VendorID            
                    newPackage.VendorID = vendorID;
                    //OrderNumber         
                    newPackage.OrderNumber = "VON22222";
                    //Cost                
                    newPackage.Cost = (decimal)33.99;
                    //Price               
                    newPackage.Price = (decimal)42.11;
                    //ItemID              
                    newPackage.ItemID = "2222222";
                    // Default             
                    newPackage.Default = true;
                    //ImmediateRebate     
                    newPackage.ImmediateRebate = 0;
                    //DeferredRebate      
                    newPackage.DeferredRebate = 0;
                    //Package             
                    newPackage.Package = "carton";
                    //PurchaseQuantity    
                    newPackage.PurchaseQuantity = 1;
                    //SellQuantity        
                    newPackage.SellQuantity = 10;
                    //Name
                    newPackage.Name = "Marlboro Box";

                    conn.Insert(newPackage);

                    //VendorItemID           
                    newPackage.VendorItemID = "22222222A";
                    //VendorID            
                    newPackage.VendorID = vendorID;
                    //OrderNumber         
                    newPackage.OrderNumber = "VON22222A";
                    //Cost                
                    newPackage.Cost = (decimal)33.99;
                    //Price               
                    newPackage.Price = (decimal)42.11;
                    //ItemID              
                    newPackage.ItemID = "2222222";
                    // Default             
                    newPackage.Default = true;
                    //ImmediateRebate     
                    newPackage.ImmediateRebate = 0;
                    //DeferredRebate      
                    newPackage.DeferredRebate = 0;
                    //Package             
                    newPackage.Package = "pack";
                    //PurchaseQuantity    
                    newPackage.PurchaseQuantity = 10;
                    //SellQuantity        
                    newPackage.SellQuantity = 1;
                    //Name
                    newPackage.Name = "Marlboro Box";

                    conn.Insert(newPackage);

                    //VendorItemID           
                    newPackage.VendorItemID = "3333333";
                    //VendorID            
                    newPackage.VendorID = vendorID;
                    //OrderNumber         
                    newPackage.OrderNumber = "33333333";
                    //Cost                
                    newPackage.Cost = (decimal)87.89;
                    //Price               
                    newPackage.Price = (decimal)111.11;
                    //ItemID              
                    newPackage.ItemID = "3333333";
                    // Default             
                    newPackage.Default = true;
                    //ImmediateRebate     
                    newPackage.ImmediateRebate = 0;
                    //DeferredRebate      
                    newPackage.DeferredRebate = 0;
                    //Package             
                    newPackage.Package = "each";
                    //PurchaseQuantity    
                    newPackage.PurchaseQuantity = 10;
                    //SellQuantity        
                    newPackage.SellQuantity = 1;
                    //Name
                    newPackage.Name = "Camel BP Crunch";

                    conn.Insert(newPackage);



                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        public static Boolean LoadItemPkgs()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<SimpleItemPkg>();
                try
                {
                    conn.Table<SimpleItemPkg>().Where(p => p.barcode != null).Take(50);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Bulk-loads a prepared list into SimpleItemPkg with one InsertAllAsync call on an async
        /// connection. CreateTableAsync runs outside the try block, so its failure faults the
        /// returned task instead of yielding false. Insert errors are logged through DALLocal.Log
        /// with message and stack trace, then reported as false.
        /// </summary>
        public static async Task<bool> PopulateItemPkgs(List<SimpleItemPkg> dataToPopulate)
        {

            SQLiteAsyncConnection db = new SQLiteAsyncConnection(DBFilePath);

            await db.CreateTableAsync<SimpleItemPkg>();

            try
            {
                await db.InsertAllAsync(dataToPopulate);
                return true;

              
            }
            catch (Exception ex)
            {
                await DALLocal.Log("Error Insert All ItemPkgs" + ex.Message, ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Creates SimpleItemPkg if needed and deletes every row in it. AddSampleSimpleItemPkgData
        /// awaits this result before inserting. A failed delete is logged and returns false, while
        /// a failure in CreateTableAsync faults the task.
        /// </summary>
        public static async Task<bool> ClearSimpleItemPkgTable()
        {
            SQLiteAsyncConnection db = new SQLiteAsyncConnection(DBFilePath);

            await db.CreateTableAsync<SimpleItemPkg>();
            try
            {
                await db.ExecuteAsync("DELETE FROM SimpleItemPkg");

                return true;
            }
            catch (Exception ex)
            {
                await DALLocal.Log("Error Clearing Simple ItemPkg Table" + ex.Message, ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Synchronous single-row counterpart of PopulateItemPkgs. Errors become false without a
        /// message or log entry.
        /// </summary>
        public static Boolean AddSimpleItemPkg(SimpleItemPkg itemToAdd)
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<SimpleItemPkg>();
                try
                {
                    conn.Insert(itemToAdd);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Exact barcode match, first row or null. A query failure also returns null, so callers
        /// cannot tell "not found" from "failed" except through the log.
        /// </summary>
        public static SimpleItemPkg FindSimpleItemPkgGivenBarcode(string barcode)
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                List<SimpleItemPkg> q = new List<SimpleItemPkg>();
                conn.CreateTable<SimpleItemPkg>();
                try
                {

                    return (conn.Table<SimpleItemPkg>().Where(p => p.barcode == barcode).FirstOrDefault());

                }

                catch (Exception e)
                {
                    // The log write is started on the thread pool and not awaited, so this method
                    // stays synchronous and returns null at once. The log completes, or fails, on
                    // its own.
                    Task myTask = Task.Run(async () =>
                    {
                        await DALLocal.Log("Error Finding simple barcode " + e.Message, e.StackTrace);
                    });
                    return null;
                }
            }
        }


        /// <summary>
        /// Prefers the package for this barcode whose Modifier is null or empty, and falls back to
        /// any package with that barcode. For example, with rows carrying modifiers "" and "2", the
        /// "" row is returned; with only a "2" row, that row is returned. Rows seeded by
        /// AddMultiplePkgTypeBarcodes carry modifier "0", which is neither null nor empty, so they
        /// are always reached through the fallback.
        /// </summary>
        public static ItemPkg ItemPkgByBarcode(string barcode)
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                try
                {

                    List<ItemPkg> q = new List<ItemPkg>();
                    conn.CreateTable<ItemPkg>();
                    ItemPkg pkg = conn.Table<ItemPkg>().Where(p => p.Barcode == barcode && (p.Modifier == null || p.Modifier == "")).FirstOrDefault();
                    if (pkg == null)
                    {
                        // The fallback has no ordering, so when several modified packages share a
                        // barcode, the row returned is whichever SQLite yields first.
                        pkg = conn.Table<ItemPkg>().Where(p => p.Barcode == barcode).FirstOrDefault();
                    }

                    return pkg;
                }
                catch (Exception e)
                {
                    // The error is logged in the background without awaiting, and control falls
                    // through to the null return below.
                    Task myTask = Task.Run(async () =>
                    {
					    return await DALLocal.Log("Error Finding ItemPkg by Barcode " + e.Message, e.StackTrace);
                    });
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up the VendorID for an exact vendor name. When no vendor has that name,
        /// FirstOrDefault gives null and reading VendorID throws. The catch turns this into an
        /// empty string with the exception text in ErrorMessage, so an unknown name and a database
        /// failure both return "".
        /// </summary>
        public static string GetVendorID(String VendorName, out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    conn.CreateTable<Vendor>();
                    ErrorMessage = "";
                    return (conn.Table<Vendor>().FirstOrDefault(p => p.Name == VendorName).VendorID);
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Returns all vendors sorted by name. On failure, the caller gets an empty collection, the
        /// message in ErrorMessage, and a background log entry.
        /// </summary>
        public static ObservableCollection<Vendor> GetVendors(out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    conn.CreateTable<Vendor>();
                    TableQuery<Vendor> q = conn.Table<Vendor>().OrderBy(p => p.Name);

                    ErrorMessage = "";
                    return (new ObservableCollection<Vendor>(q));

                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Vendors " + Ex.Message, Ex.StackTrace);
                });
                return new ObservableCollection<Vendor>();

            }
        }

        /// <summary>
        /// Reverse of GetVendorID: it maps an ID to the vendor's name. An unknown ID makes reading
        /// Name throw, so it returns "" with the exception text and a log entry.
        /// </summary>
        public static String GetVendor(String VendorID, out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    conn.CreateTable<Vendor>();
                    ErrorMessage = "";
                    return (conn.Table<Vendor>().FirstOrDefault(p => p.VendorID == VendorID).Name);
                }
            }
            catch (Exception Ex)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Vendor " + Ex.Message, Ex.StackTrace);
                });
                ErrorMessage = Ex.Message;
                return ("");
            }
        }

        /// <summary>
        /// Vendors whose Code equals inputString exactly, sorted by name. Calling Where after
        /// OrderBy on a SQLite-net TableQuery still builds one SQL query with both clauses.
        /// </summary>
        public static ObservableCollection<Vendor> GetVendorsForVendorCode(String inputString, out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    conn.CreateTable<Vendor>();

                    TableQuery<Vendor> q = conn.Table<Vendor>().OrderBy(p => p.Name).Where(p => p.Code == inputString);

                    ErrorMessage = "";
                    return (new ObservableCollection<Vendor>(q));

                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Vendors by Vendor Code" + Ex.Message, Ex.StackTrace);
                });
                return new ObservableCollection<Vendor>();

            }
        }

        /// <summary>
        /// Stores whose CompanyID equals companyId, sorted by name. A failure returns an empty
        /// collection, sets ErrorMessage and logs in the background.
        /// </summary>
        public static ObservableCollection<Store> GetStoresForCompany(String companyId, out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    conn.CreateTable<Store>();
                    var temp = new ObservableCollection<Store>(conn.Table<Store>().OrderBy(p => p.Name));
                    TableQuery<Store> q = conn.Table<Store>().OrderBy(p => p.Name).Where(p => p.CompanyID == companyId);

                    ErrorMessage = "";
                    return (new ObservableCollection<Store>(q));

                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Stores for Company " + Ex.Message, Ex.StackTrace);
                });
                return new ObservableCollection<Store>();

            }
        }

        /// <summary>
        /// Every store sorted by name. On failure, only ErrorMessage reports it: no log entry is
        /// written, unlike the store lookup above.
        /// </summary>
        public static ObservableCollection<Store> GetStores(out String ErrorMessage)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    conn.CreateTable<Store>();

                    TableQuery<Store> q = conn.Table<Store>().OrderBy(p => p.Name);

                    ErrorMessage = "";
                    return (new ObservableCollection<Store>(q));

                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return new ObservableCollection<Store>();

            }
        }

        public static void MultipleItemPkgsByBarcode()
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
		    //Create a collection to populate with the stuff we are to include
                List<ItemPkg> q = new List<ItemPkg>();
                conn.CreateTable<ItemPkg>();
                try
                {
					// TableQuery has no SQL GROUP BY support, so GroupBy here is the in-memory
					// LINQ operator. It reads every ItemPkg row and counts the rows per barcode.
					var xtof = DALLocal.ToObservableCollection(from g in conn.Table<ItemPkg>().GroupBy(n => n.Barcode)
										 select new { Title = g.Key, MyCount = g.Count() });

					var y = xtof.Where(x => x.MyCount > 1);
                    return;

                }
                catch (Exception e)
                {
                    Task myTask = Task.Run(async () =>
                    {
                        await DALLocal.Log("Error MultipleItemPackagesByBarcode " + e.Message, e.StackTrace);
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// Returns every package whose ItemID matches a VendorItem carrying this order number,
        /// through a raw SQL join with the parameter bound to the placeholder. With the seed data,
        /// "VON22222" reaches ItemID "2222222" and returns its two packages. If several vendor
        /// items with the same order number share an ItemID, the join repeats those packages once
        /// per vendor item.
        /// </summary>
        public static List<ItemPkg> ItemPkgsByVON(string von)
      {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    List<VendorItem> q1 = new List<VendorItem>();
                    conn.CreateTable<VendorItem>();
                    List<ItemPkg> q = new List<ItemPkg>();
                    conn.CreateTable<ItemPkg>();

                    return (conn.Query<ItemPkg>("select IP.* from ItemPkg IP inner join VendorItem VI on VI.ItemID = IP.ItemID where VI.OrderNumber = ?", von)).ToList();

                }
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Item Pkgs By Von " + e.Message, e.StackTrace);
                });


                return new List<ItemPkg>();
            }
        }

        /// <summary>
        /// Packages for one barcode with an exact SellQuantity match. Since SellQuantity is fixed
        /// by the filter, the order that actually varies is by Modifier. On failure, the result is
        /// an empty list and a background log entry.
        /// </summary>
        public static List<ItemPkg> ItemPkgsByBarcodeAndSellQty(string barcode, Decimal sellQty)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    List<ItemPkg> q = new List<ItemPkg>();
                    conn.CreateTable<ItemPkg>();

                    TableQuery<ItemPkg> q1 = (from p in conn.Table<ItemPkg>()
											  where p.Barcode == barcode && p.SellQuantity == sellQty
											  orderby p.SellQuantity, p.Modifier
											  select p);

					// Any() and ToList() each run a query. Both branches hand back a list, so
					// callers never receive null.
					if (q1.Any())
					{
						q = q1.ToList();
					}
					else
					{
						q = new List<ItemPkg>();
					}

					return q;

                }
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Item Pkgs By Barcode " + e.Message, e.StackTrace);
                });


                return new List<ItemPkg>();
            }
        }

        //ItemPkgs by Barcode
        public static List<ItemPkg> ItemPkgsByBarcode(string barcode)
        {
            // All packages for a barcode, smallest SellQuantity first and then by Modifier. With
            // the multi-package seed, that gives the rows with sell quantities 1, 6 and 24 in that
            // order. A failure gives an empty list plus a background log.
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    List<ItemPkg> q = new List<ItemPkg>();
                    conn.CreateTable<ItemPkg>();

                    TableQuery<ItemPkg> q1 = conn.Table<ItemPkg>().Where(p => p.Barcode == barcode).OrderBy(p => p.SellQuantity).ThenBy(p => p.Modifier);
					if (q1.Any())
					{
						q = q1.ToList();
					}
					else
					{
						q = new List<ItemPkg>();
					}

					return q;

                }
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Item Pkgs By Barcode " + e.Message, e.StackTrace);
                });


                return new List<ItemPkg>();
            }
        }



        //VendorItem by Item Number
        public static VendorItem VendorItemByItemNumber(string itemNumber, String vendorID)
        {
            // itemNumber is compared with OrderNumber, the vendor's own order number, within one
            // vendor. It returns the first match or null. There is no try block, so database
            // errors reach the caller.
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<VendorItem>();
                return (conn.Table<VendorItem>().Where(p => p.OrderNumber == itemNumber && p.VendorID == vendorID).FirstOrDefault());
            }
        }



        //VendorItems by Item Number
        public static List<VendorItem> VendorItemByItemNumber(string itemNumber)
        {

            // Same order-number match across all vendors, returned with the smallest
            // PurchaseQuantity first.
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<VendorItem>();
                return (conn.Table<VendorItem>().OrderBy(p => p.PurchaseQuantity).Where(p => p.OrderNumber == itemNumber)).ToList();

            }
        }

        //VendorItems by VendorItemID
        public static VendorItem VendorItemByVendorItemID(string vendorItemID)
        {

            // Lookup by VendorItemID, first match or null. Errors propagate to the caller.
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<VendorItem>();
                return (conn.Table<VendorItem>().Where(p => p.VendorItemID == vendorItemID).FirstOrDefault());
            }
        }




        /// <summary>
        /// Vendor items for an item, with Default rows first (true sorts above false when
        /// descending) and then the largest PurchaseQuantity. A failure returns an empty list and
        /// is logged in the background.
        /// </summary>
        public static List<VendorItem> VendorItemsByItemID(string itemID)
        {
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    List<VendorItem> q = new List<VendorItem>();
                    conn.CreateTable<VendorItem>();
                    TableQuery<VendorItem> q1 = conn.Table<VendorItem>().Where(p => p.ItemID == itemID).OrderByDescending(p => p.Default).ThenByDescending(p => p.PurchaseQuantity);
					if (q1.Any())
					{
						q = q1.ToList();
					}
					else
					{
						q = new List<VendorItem>();
					}

					return q;

                }
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting VendorItemsByItemID " + e.Message, e.StackTrace);
                });


                return new List<VendorItem>();
            }
        }

        //VendorItems by ItemId and VendorId
        public static List<VendorItem> VendorItemsByItemID(string itemID, String vendorID)
        {
            // Same ordering as the overload above, restricted to one vendor. The Distinct call
            // runs in memory on the loaded rows.
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {
                    List<VendorItem> q = new List<VendorItem>();
                    conn.CreateTable<VendorItem>();
                    TableQuery<VendorItem> q1 = conn.Table<VendorItem>().Where(p => p.ItemID == itemID && p.VendorID == vendorID).OrderByDescending(p => p.Default).ThenByDescending(p => p.PurchaseQuantity);
					if (q1.Any())
					{
						q = q1.Distinct().ToList();
					}

					else
					{
						q = new List<VendorItem>();
					}


                    return q;

                }
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting VendorItemsByItemID " + e.Message, e.StackTrace);
                });


                return new List<VendorItem>();
            }
        }


        //VendorItem by Barcode and vendor
        public static List<VendorItem> VendorItemsByBarcode(string barcode, String vendorID)
        {
            // Resolves the barcode through ItemPkgByBarcode, which prefers the package without a
            // modifier, and then lists that item's vendor items for the given vendor.
            // ItemPkgByBarcode returns null both when nothing matches and when its lookup fails,
            // and both cases lead to an empty list.
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                ItemPkg pkg = ItemPkgByBarcode(barcode);
                conn.CreateTable<ItemPkg>();
                if (pkg != null)
                {
                    return VendorItemsByItemID(pkg.ItemID, vendorID);
                }
                return new List<VendorItem>();
            }
        }

        /// <summary>
        /// Same barcode-to-item resolution as above, but lists vendor items from every vendor,
        /// using VendorItemsByItemID's Default-then-PurchaseQuantity ordering.
        /// </summary>
        public static List<VendorItem> VendorItemsByBarcode(string barcode)
        {
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                ItemPkg pkg = ItemPkgByBarcode(barcode);
                conn.CreateTable<ItemPkg>(); if (pkg != null)
                {
                    return VendorItemsByItemID(pkg.ItemID);
                }
                return new List<VendorItem>();
            }
        }


        //Vendor by Code
        public static Vendor VendorByCode(string code)
        {
            // Exact match on Code, first vendor or null. Errors propagate to the caller.
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<Vendor>();
                return (conn.Table<Vendor>().Where(p => p.Code == code).FirstOrDefault());
            }
        }

        //Settings
        public static Settings GetSettings()
        {

            // Returns the first Settings row, or null when the table is empty. A failure instead
            // yields a new default Settings object after a background log, so callers see null
            // only for an empty table.
            try
            {
                using (var conn = new SQLiteConnection(DBFilePath))
                {

                    conn.CreateTable<Settings>();
                    ObservableCollection<Settings> Items = new ObservableCollection<Settings>(conn.Table<Settings>().Select(p => p));

                    return Items.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting Settings " + e.Message, e.StackTrace);
                });


                return new Settings();
            }
        }


        //Vendor by Barcode
        public static List<Vendor> VendorsByBarcode(String barcode, out String ErrorMessage)
        {
            // Finds the package for the barcode, then every vendor that has a vendor item for its
            // ItemID. DISTINCT collapses a vendor that has several such items into one row. With
            // the seed data, ItemID "2222222" has a carton and a pack item under one vendor, so
            // one vendor is returned. SQLite matches column names without regard to case, so
            // vi.vendorID joins on the VendorID column.
            try
            {
                ErrorMessage = "";
                // ItemPkgByBarcode handles its own errors and returns null. A failure there
                // therefore shows up here as an empty list with an empty ErrorMessage, not through
                // the catch below.
                ItemPkg pkg = ItemPkgByBarcode(barcode);
                if (pkg != null)
                {
                    //Item pkg found now find the vendor Item
                    using (var conn = new SQLiteConnection(DBFilePath))
                    {
                        conn.CreateTable<Vendor>();
                        conn.CreateTable<VendorItem>();
                        var q = (conn.Query<Vendor>("select distinct v.* from Vendor v inner join VendorItem vi on vi.vendorID = v.vendorID where vi.ItemID = ?", pkg.ItemID)).ToList();

						if (q.Any())
						{
							return q.ToList();
						}
						else
						{
							return new List<Vendor>();
						}
					}
                }
                return new List<Vendor>();
            }
            catch (Exception e)
            {
                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Getting VendorsByBarcode " + e.Message, e.StackTrace);
                });

                ErrorMessage = e.Message;
                return new List<Vendor>();
            }
        }

        //Lottery game by Game Number
        public static LotteryInstantGame LotteryGameByGameNumber(string gameNumber)
        {
            // Exact match on Number, first game or null. Errors propagate to the caller.
            using (var conn = new SQLiteConnection(DBFilePath))
            {
                conn.CreateTable<LotteryInstantGame>();
                return (conn.Table<LotteryInstantGame>().Where(p => p.Number == gameNumber).FirstOrDefault());
            }
        }

        /// <summary>
        /// Replaces the file named by filename with a copy of sourceDatabasePath. The steps run in
        /// order: close the pooled async connection, delete the old file only when both files
        /// exist, then copy. The copy runs even when no destination file exists yet, so this also
        /// installs a first copy. Every path assigns errorMessage, which is empty on success.
        /// </summary>
        public static Boolean OverwriteDB(String sourceDatabasePath, out String errorMessage, string filename)
        {
            // The destination path is built from the filename argument, not from the cached
            // DBFilePath.
            string destinationDatabasePath = DependencyService.Get<IFileIO>().GetDatabasePath(filename);
            // The pooled async connection to the old file is closed, or it would go on using it.
            new SQLiteAsyncConnection(destinationDatabasePath).CloseAsync().Wait();
            if (DependencyService.Get<IFileIO>().FileExists(destinationDatabasePath) && DependencyService.Get<IFileIO>().FileExists(sourceDatabasePath))
            {
                try
                {
                    // Deleted only when there is a source to copy over it. A failed delete returns
                    // false with the error message, and the copy is not attempted.
                    DependencyService.Get<IFileIO>().FileDelete(destinationDatabasePath);
                }
                catch (Exception e)
                {
                    // The exception is held in a local that the background log closure captures.
                    Exception ex = e;

                    errorMessage = ex.Message;

                    Task myTask = Task.Run(async () =>
                    {
                        await DALLocal.Log("Error Overwriting the database " + ex.Message, ex.StackTrace);
                    });

                    return false;
                }
            }

            try
            {
                // When the source is missing, the copy still runs here. Whether FileCopy returns
                // false or throws, the method returns false with a message either way.
                if (!DependencyService.Get<IFileIO>().FileCopy(sourceDatabasePath, destinationDatabasePath))
                {
                    errorMessage = "Unable to copy " + sourceDatabasePath;
                    return false;
                }
            }
            catch (Exception e)
            {
                Exception ex = e;

                Task myTask = Task.Run(async () =>
                {
                    await DALLocal.Log("Error Copying the file " + ex.Message, ex.StackTrace);
                });

                errorMessage = ex.Message;

                return false;
            }

            // Only reached after a successful copy.
            errorMessage = "";
            return true;
        }



    }
}
