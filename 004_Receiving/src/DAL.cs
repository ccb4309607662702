using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LocalDataAccess;
using SQLite;
using Xamarin.Forms;

namespace Receiving
{
    /// <summary>
    /// Static data layer over two SQLite files: the master product list (MasterName) and per-client
    /// data (ClientName). Most methods open a fresh connection per call and report errors through
    /// an out string instead of throwing.
    /// </summary>
    public static class DAL
    {
        private static string dbPathMaster = string.Empty;

        private static string dbPathClient = string.Empty;

        /// <summary>
        ///     Get DbPath for Master Database
        /// </summary>
        private static string DbPathMaster
        {
            get
            {
                // The path is resolved once through the platform IFileIO service and cached for
                // the life of the process; an empty string means not yet resolved.
                if (string.IsNullOrEmpty(dbPathMaster))
                {
                    dbPathMaster = DependencyService.Get<IFileIO>().GetDatabasePath(MasterName);
                }
                return dbPathMaster;
            }
        }

        /// <summary>
        ///     Get DbPath for Client Database
        /// </summary>
        private static string DbPathClient
        {
            get
            {
                // Same lazy caching as the master path, keyed to ClientName.
                if (string.IsNullOrEmpty(dbPathClient))
                {
                    dbPathClient = DependencyService.Get<IFileIO>().GetDatabasePath(ClientName);
                }
                return dbPathClient;
            }
        }

        public const string MasterName = "Scanner.sqlite";

        public const string ClientName = "ScannerClient.sqlite";

        /// <summary>
        ///     Gets Database Connection for Master (Scanner.sqlite)
        /// </summary>
        private static SQLiteConnection DbConnectionMaster
        {
            get
            {
                // If the file cannot be opened the error is thrown on, so it reaches callers'
                // own try blocks, and so their ErrorMessage, with its real cause.
                SQLiteConnection conn = null;
                try
                {
                    // The second argument stores DateTime values as ticks; both connections use
                    // it, so rows written through either one read back the same way.
                    conn = new SQLiteConnection(DbPathMaster, true);
                }
                catch (Exception)
                {
                    throw;
                }
                if (conn != null)
                {
                    // This reads the backing field, not the property; it is only filled because
                    // the DbPathMaster getter on the connection line above ran first, so keep that
                    // order.
                    if (!DependencyService.Get<IFileIO>().FileExists(dbPathMaster))
                    {
                        conn.CreateTable<MasterBarcode>();
                    }

                    // CreateTable on a table that already exists only adds missing columns, so
                    // this runs on every open; any failure is swallowed so lookups can still be
                    // tried.
                    try
                    {
                        conn.CreateTable<MasterBarcode>();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // This warms the table mapping for MasterBarcode before callers query it.
                    conn.GetMapping(typeof (MasterBarcode));
                }

                return conn;
            }
        }

        /// <summary>
        ///     Gets Database Connection for Client (ScannerClient.sqlite)
        /// </summary>
        private static SQLiteConnection DbConnectionClient
        {
            get
            {
                // As with the master connection, a failure to open is thrown on, and callers
                // surface it through their catch blocks.
                SQLiteConnection conn = null;
                try
                {
                    conn = new SQLiteConnection(DbPathClient, true);
                }
                catch (Exception e)
                {
                    string msg = e.Message;
                    string stack = e.StackTrace;
                    throw;
                }
                if (conn != null)
                {
                    // All three client tables are created or migrated on every open; one failure
                    // skips the remaining CreateTable calls but the connection is still returned.
                    try
                    {
                        conn.CreateTable<ClientBarcode>();
                        conn.CreateTable<ClientVendor>();
                        conn.CreateTable<ClientCategory>();
                    }
                    catch (Exception)
                    {
                    }
                    conn.GetMapping(typeof (ClientBarcode));
                    conn.GetMapping(typeof (ClientVendor));
                    conn.GetMapping(typeof (ClientCategory));
                }

                return conn;
            }
        }

        /// <summary>
        ///     Finds UPC in Master (Scanner.sqlite)
        /// </summary>
        /// <param name="UPC">String UPC</param>
        /// <param name="SellQty">Integer Selling Qty</param>
        /// <param name="ErrorMessage">String error message, if any errors</param>
        /// <returns>MasterBarcode with all properities</returns>
        public static MasterBarcode FindUPCInMasterBySellQty(string UPC, int SellQty, out string ErrorMessage)
        {
            try
            {
                using (var conn = DbConnectionMaster)
                {
                    // Returns null when nothing matches but an empty MasterBarcode when the query
                    // throws, so callers must check ErrorMessage, not just null, to tell "not
                    // found" from "failed".
                    MasterBarcode rc =
                        conn.Table<MasterBarcode>()
                            .Where(p => p.BarCode == UPC && p.SellingQuantity == SellQty)
                            .OrderBy(p => p.SellingQuantity)
                            .FirstOrDefault();
                    ErrorMessage = string.Empty;
                    return rc;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return new MasterBarcode();
            }
        }

        /// <summary>
        ///     Gets All Rows in ScannerClient DB with given LineID
        /// </summary>
        /// <param name="Id">Table ClientBarcode, Key of row to find</param>
        /// <param name="ErrorMessage">Output error message, if any errors</param>
        /// <returns>Collection of ClientBarcode records for given Id, may be empty, but not null</returns>
        public static ObservableCollection<ClientBarcode> GetAllClientRecordsById(int Id, out string ErrorMessage)
        {
            try
            {
                using (var conn = DbConnectionClient)
                {
                    // Never returns null: an empty collection means no match or, with a non-empty
                    // ErrorMessage, a failure.
                    var rc = new ObservableCollection<ClientBarcode>(conn.Table<ClientBarcode>()
                            .Where(p => p.ID == Id)
                            .ToList());
                    ErrorMessage = string.Empty;
                    return rc;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return new ObservableCollection<ClientBarcode>();
            }
        }

        /// <summary>
        ///     Gets All Client ClientBarcode Records for given Client Number, Store Name and Barcode
        /// </summary>
        /// <param name="ClientNumber">String Client Number</param>
        /// <param name="StoreName">String Store Name</param>
        /// <param name="Barcode">String Barcode</param>
        /// <param name="ErrorMessage">String error message, if any</param>
        /// <returns>Stack, may be empty, but not null</returns>
        public static ObservableCollection<ClientBarcode> GetAllClientRecordsForStoreBarcode(
            string ClientNumber, string StoreName, string Barcode, out string ErrorMessage)

        {
            try
            {
                using (var conn = DbConnectionClient)
                {
                    var rc = new ObservableCollection<ClientBarcode>(conn.Table<ClientBarcode>()
                            .Where(
                                p =>
                                    p.ClientNumber == ClientNumber &&
                                    p.StoreName == StoreName && p.BarCode == Barcode)
                            .ToList());
                    ErrorMessage = string.Empty;
                    return rc;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return new ObservableCollection<ClientBarcode>();
            }
        }

        /// <summary>
        ///     Gets All Client ClientBarcode Records for given Client Number, Store Name, Vendor Code
        /// </summary>
        /// <param name="Vendor">String VendorCode</param>
        /// <param name="ClientNumber">String Client Number</param>
        /// <param name="StoreName">String Store Name</param>
        /// <param name="ErrorMessage">String error message, if any</param>
        /// <returns>Stack, may be empty, but not null</returns>
        public static ObservableCollection<ClientBarcode> GetAllClientRecordsForVendorStoreCategory(
            string Vendor,
            string ClientNumber, string StoreName, string Category,
            out string ErrorMessage)

        {
            try
            {
                // Any null filter value returns an empty collection with an empty ErrorMessage and
                // never opens the database.
                if ((ClientNumber != null) && (StoreName != null) && (Vendor != null) && (Category != null))
                {
                    using (var conn = DbConnectionClient)
                    {
                        var rc = new ObservableCollection<ClientBarcode>(conn.Table<ClientBarcode>()
                                .Where(
                                    p =>
                                        p.ClientNumber == ClientNumber &&
                                        p.StoreName == StoreName && p.VendorCode == Vendor && p.Category == Category)
                                .ToList());
                        ErrorMessage = string.Empty;
                        return rc;
                    }
                }
                else
                {
                    ErrorMessage = "";
                    return new ObservableCollection<ClientBarcode>();
                }
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;

                //empty ClientBarcode table
                return new ObservableCollection<ClientBarcode>();
            }
        }

        /// <summary>
        ///     Gets All Client ClientBarcode Records for given Client Number, Store Name, Vendor Code
        /// </summary>
        /// <param name="Vendor">String VendorCode</param>
        /// <param name="ClientNumber">String Client Number</param>
        /// <param name="StoreName">String Store Name</param>
        /// <param name="ErrorMessage">String error message, if any</param>
        /// <returns>Stack, may be empty, but not null</returns>
        public static ObservableCollection<ClientBarcode> GetAllClientRecordsForVendorStoreCategoryBarcode(
            string Vendor,
            string ClientNumber, string StoreName, string Category, string Barcode,
            out string ErrorMessage)

        {
            try
            {
                using (var conn = DbConnectionClient)
                {
                    // Unlike the four-field lookup, there is no null check here; every filter
                    // value is compared as given.
                    var rc = new ObservableCollection<ClientBarcode>(
                        conn.Table<ClientBarcode>()
                            .Where(p => p.ClientNumber == ClientNumber &&
                                        p.StoreName == StoreName && p.VendorCode == Vendor &&
                                        p.Category == Category && p.BarCode == Barcode)
                            .ToList());
                    ErrorMessage = string.Empty;
                    return rc;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;

                //empty ClientBarcode table
                return new ObservableCollection<ClientBarcode>();
            }
        }

        /// <summary>
        ///     Finds UPC in Master (Scanner.sqlite)
        /// </summary>
        /// <param name="UPC">String UPC</param>
        /// <param name="ErrorMessage">String error message, if any errors</param>
        /// <returns>MasterBacode with all properities</returns>
        public static List<MasterBarcode> FindUPCInMaster(string UPC, out string ErrorMessage)
        {
            try
            {
                using (var conn = DbConnectionMaster)
                {
                    var rc = new List<MasterBarcode>();
                    // Rows come back ascending by SellingQuantity; a barcode stored with
                    // quantities 12, 1 and 6 returns them as 1, 6, 12. No match gives an empty
                    // list with an empty ErrorMessage.
                    var rc1 = conn.Table<MasterBarcode>().Where(p => p.BarCode == UPC).OrderBy(p => p.SellingQuantity);
                    if (rc1.Any())
                        rc = rc1.ToList();
                    else
                        rc = new List<MasterBarcode>(); //barcode not found
                    ErrorMessage = string.Empty;
                    return rc;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return new List<MasterBarcode>();
            }
        }

        /// <summary>
        /// Result of reading the client database file; Contents is null whenever Successful is
        /// false.
        /// </summary>
        public class ReturnType
        {
            public byte[] Contents { get; set; }

            public bool Successful { get; set; }

            public string ErrorMessage { get; set; }
        }

        /// <summary>
        ///     Attempts to read the contents of the ScannerClient.sqlite db file
        /// </summary>
        /// <returns>ReturnType with TRUE or FALSE in Successful properity</returns>
        public static ReturnType GetClientDbContents()
        {
            var rt = new ReturnType();
            try
            {
                string suffix;
                bool isText;
                // ReadFile's outputs are its error message and whether the read worked.
                rt.Contents = DependencyService.Get<IFileIO>().ReadFile(DbPathClient, out suffix, out isText);
                rt.ErrorMessage = suffix;
                rt.Successful = isText;
                return rt;
            }
            catch (Exception ex)
            {
                rt.Contents = null;
                rt.ErrorMessage = ex.Message;
                rt.Successful = false;
                return rt;
            }
        }

        /// <summary>
        /// Replaces every ClientBarcode row of one client in the client database with that client's
        /// rows from another database file. Returns false with ErrorFound set on any exception.
        /// </summary>
        public static bool OverwriteClientBarcode(string clientNumber, string sourceDatabasePath, out string ErrorFound)
        {
            try
            {
                // Set up destination connection
                using (var destinationConn = new SQLiteConnection(DbPathClient, true))
                {
                    // Nothing is kept unless all of it is: a failure before the commit rolls back
                    // when the connection closes.
                    destinationConn.BeginTransaction();
                    // Delete all records in destination DB with existing Client Number
                    destinationConn.Execute("DELETE FROM ClientBarcode WHERE ClientNumber = ?", clientNumber);

                    // Open source database using passed in File Name
                    using (var conn = new SQLiteConnection(sourceDatabasePath, true))
                    {
                        var barcodes = conn.Table<ClientBarcode>()
                            .Where(s => s.ClientNumber.Equals(clientNumber));

                        // Iterate through source database records, add to destination database
                        foreach (ClientBarcode barcode in barcodes)
                        {
                            // Insert leaves the AutoIncrement key out, so each row gets a new one
                            // and no other client's row is replaced.
                            destinationConn.Insert(barcode);
                        }

                        conn.Close();
                    }
                    destinationConn.Commit();
                }

                // Return No Error
                ErrorFound = "";
                return true;
            }
            catch (Exception ex)
            {
                // Set Error boolean, it's an error if we're at this catch statement!
                ErrorFound = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces a database file by deleting the target and copying the source over it. The
        /// target path is computed fresh from filename rather than taken from the cached paths.
        /// </summary>
        public static bool OverwriteDB(string sourceDatabasePath, out string errorMessage, string filename)
        {
            string destinationDatabasePath = DependencyService.Get<IFileIO>().GetDatabasePath(filename);

            if (DependencyService.Get<IFileIO>().FileExists(destinationDatabasePath) && DependencyService.Get<IFileIO>().FileExists(sourceDatabasePath))
            {
                try
                {
                    // The target is deleted only when there is a source to copy over it; a missing
                    // source leaves it in place and the copy below fails.
                    DependencyService.Get<IFileIO>().FileDelete(destinationDatabasePath);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }
            }

            try
            {
                if (!DependencyService.Get<IFileIO>().FileCopy(sourceDatabasePath, destinationDatabasePath))
                {
                    errorMessage = "Unable to copy " + sourceDatabasePath;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        ///     Find New Vendor from Client Database based on passed in information
        /// </summary>
        /// <param name="newRecord">ClientVendor record to query Client Database</param>
        /// <param name="ErrorMessage">Output error message, if any errors</param>
        /// <returns>True if found record, false if not</returns>
        public static bool FindNewVendor(ClientVendor newRecord, out string  ErrorMessage)
        {
            try
            {
                using (var conn = DbConnectionClient)
                {
                    if (conn.Table<ClientVendor>().Where(p => p.ClientNumber == newRecord.ClientNumber
                            && p.StoreName == newRecord.StoreName && p.VendorCode == newRecord.VendorCode).FirstOrDefault() == null)
                    {
                        ErrorMessage = "";
                        return false;
                    }
                    else
                    {
                        ErrorMessage = "";
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }


        /// <summary>
        ///     Find New Category from Client Database based on passed in information
        /// </summary>
        /// <param name="newRecord">ClientCategory record to query Client Database</param>
        /// <param name="ErrorMessage">Output error message, if any errors</param>
        /// <returns>True if found record, false if not</returns>
        public static bool FindNewCategory(ClientCategory newRecord, out string ErrorMessage)
        {
            try
            {
                using (var conn = DbConnectionClient)
                {
                    if (conn.Table<ClientCategory>().Where(p => p.ClientNumber == newRecord.ClientNumber
                            && p.StoreName == newRecord.StoreName && p.Category == newRecord.Category).FirstOrDefault() == null)
                    {
                        ErrorMessage = "";
                        return false;
                    }
                    else
                    {
                        ErrorMessage = "";
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        ///     Returns List of ClientCategory based parameters, filtering out for each store
        /// </summary>
        /// <param name="ClientNumber">string based on current client number</param>
        /// <param name="StoreName">string based upon current store name</param>
        /// <param name="Errormessage">Output error message, if an error</param>
        /// <returns>ClientCategory List </returns>
        public static List<ClientCategory> GetCategories(string ClientNumber, string StoreName, out string Errormessage)
        {
            try
            {
                var rc = new List<ClientCategory>();
                using (var conn = DbConnectionClient)
                {
                    // Results are filtered to one client and store and sorted by Category name.
                    var rc1 = conn.Table<ClientCategory>().Where(p => p.ClientNumber == ClientNumber
                                                                    && p.StoreName == StoreName
                                                                    ).OrderBy(p => p.Category);
                    Errormessage = string.Empty;
                    return rc1.ToList();
                }
            }
            catch (Exception e)
            {
                Errormessage = e.Message;
                return new List<ClientCategory>();
            }
        }

        /// <summary>
        ///     Finds all Vendors in settings ClientVendor DB, with passed
        ///     in client/store name. If no entries are observed, returns
        ///     an empty ClientVendor list.
        /// </summary>
        /// <param name="ClientNumber">string Client Number; the currently entered client number in settings</param>
        /// <param name="StoreName">The currently entered Store Name in settings</param>
        /// <param name="ErrorMessage">Empty string if list is returned, otherwise error message</param>
        /// <returns></returns>
        public static List<ClientVendor> GetVendors(string ClientNumber, string StoreName, out string ErrorMessage)
        {
            try
            {
                var rc = new List<ClientVendor>();
                using (var conn = DbConnectionClient)
                {
                    var rc1 = conn.Table<ClientVendor>().OrderBy(p => p.VendorCode);
                    ErrorMessage = string.Empty;
                    rc1.ToList();
                }

                using (var conn = DbConnectionClient)
                {
                    // Only this query's result is returned: vendors for the given client and
                    // store, sorted by VendorCode.
                    var rc1 = conn.Table<ClientVendor>().Where(p => p.ClientNumber == ClientNumber
                                                                    && p.StoreName == StoreName
                                                                    ).OrderBy(p => p.VendorCode);
                    ErrorMessage = string.Empty;
                    return rc1.ToList();
                }
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return new List<ClientVendor>();
            }
        }

        /// <summary>
        /// Numeric values are explicit, so keep them stable if callers store or compare them as
        /// integers.
        /// </summary>
        public enum AddResult
        {
            /// <summary>
            ///     Vendor was successfully created
            /// </summary>
            NewVendorCreated = 0,

            /// <summary>
            ///     Some error occured trying to add the Vendor, should be accompanied by an error message
            /// </summary>
            UnableToCreateVendor = 1,

            /// <summary>
            ///     Attempted to create a vendor that already exists in the database.  User should just move on instead
            /// </summary>
            VendorAlreadyExists = 2
        };

        /// <summary>
        ///     Add new Vendor to Client Database, if CLientNumber, StoreName, and VendorCode are not found
        /// </summary>
        /// <param name="newRecord">ClientVendor record to add</param>
        /// <param name="ErrorMessage">Output error message, if any</param>
        /// <returns>AddResult enum depending on outcome of new vendor add</returns>
        public static AddResult AddNewVendor(ClientVendor newRecord, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            AddResult res;

            try
            {
                using (var conn = DbConnectionClient)
                {
                    // The lookup below opens its own second connection on the same file while this
                    // one is still open.
                    conn.CreateTable<ClientVendor>();

                    //now check to see if already in db
                    if (!FindNewVendor(newRecord, out ErrorMessage))
                    {
                        // Insert returns the number of rows added, so anything above zero means
                        // the vendor was written.
                        int rc = conn.Insert(newRecord);
                        if (rc > 0)
                            res = AddResult.NewVendorCreated;
                        else
                            res = AddResult.UnableToCreateVendor;
                    }
                    else
                    {
                        res = AddResult.VendorAlreadyExists;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                res = AddResult.UnableToCreateVendor;
            }

            return res;
        }

        public enum AddCategoryResult
        {
            /// <summary>
            ///     Category was successfully created
            /// </summary>
            NewCategoryCreated = 0,

            /// <summary>
            ///     Some error occured trying to add the Category, should be accompanied by an error message
            /// </summary>
            UnableToCreateCategory = 1,

            /// <summary>
            ///     Attempted to create a Category that already exists in the database.  User should just move on instead
            /// </summary>
            CategoryAlreadyExists = 2
        };

        /// <summary>
        ///     Add new Category to Client Database, if CLientNumber, StoreName, and CategoryCode are not found
        /// </summary>
        /// <param name="newRecord">ClientCategory record to add</param>
        /// <param name="ErrorMessage">Output error message, if any</param>
        /// <returns>AddCategoryResult enum depending on outcome of new Category add</returns>
        public static AddCategoryResult AddNewCategory(ClientCategory newRecord, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            AddCategoryResult res;

            try
            {
                using (var conn = DbConnectionClient)
                {
                    conn.CreateTable<ClientCategory>();

                    //now check to see if already in db
                    string strErr;
                    // Unlike AddNewVendor, the lookup's error text goes to strErr and is not
                    // passed back to the caller.
                    if (!FindNewCategory(newRecord, out strErr))
                    {
                        int rc = conn.Insert(newRecord);
                        if (rc > 0)
                            res = AddCategoryResult.NewCategoryCreated;
                        else
                            res = AddCategoryResult.UnableToCreateCategory;
                    }
                    else
                    {
                        res = AddCategoryResult.CategoryAlreadyExists;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                res = AddCategoryResult.UnableToCreateCategory;
            }

            return res;
        }

        /// <summary>
        /// Upserts one ClientBarcode. Returns true only when exactly one row was inserted or
        /// updated; the outer catch returns false with ErrorMessage left empty.
        /// </summary>
        public static bool InsertUpdateBarCode(ClientBarcode clientBarcode, out string ErrorMessage)
        {
            ErrorMessage = "";
            try
            {
                using (var conn = new SQLiteConnection(DbPathClient, true))
                {
                    // The match key is BarCode, SellingQuantity, ClientNumber, VendorCode and
                    // StoreName; Category is not part of it, so a changed category updates the
                    // existing row instead of adding one.
                    ClientBarcode itemInDb =
                        conn.Table<ClientBarcode>()
                            .FirstOrDefault(
                                p =>
                                    p.BarCode == clientBarcode.BarCode &&
                                    p.SellingQuantity == clientBarcode.SellingQuantity &&
                                    p.ClientNumber == clientBarcode.ClientNumber &&
                                    p.VendorCode == clientBarcode.VendorCode &&
                                    p.StoreName == clientBarcode.StoreName);
                    if (itemInDb != null)
                    {
                        // The key fields are reassigned to the same values they were matched on;
                        // only the other fields actually change.
                        itemInDb.Retail = clientBarcode.Retail;
                        itemInDb.Cost = clientBarcode.Cost;
                        itemInDb.BarcodeType = clientBarcode.BarcodeType;
                        itemInDb.Name = clientBarcode.Name;
                        itemInDb.PurchaseQty = clientBarcode.PurchaseQty;
                        itemInDb.SellingQuantity = clientBarcode.SellingQuantity;
                        itemInDb.ClientNumber = clientBarcode.ClientNumber;
                        itemInDb.StoreName = clientBarcode.StoreName;
                        itemInDb.VendorCode = clientBarcode.VendorCode;
                        itemInDb.Category = clientBarcode.Category;
                        itemInDb.PurchaseDesc = clientBarcode.PurchaseDesc;
                        itemInDb.SellDescription = clientBarcode.SellDescription;
                        itemInDb.Von = clientBarcode.Von;
                        try
                        {
                            //update
                            int rc = conn.Update(itemInDb);
                            // Update returns rows affected; zero means the row's primary key no
                            // longer matched.
                            if (rc == 1)
                                return true;
                            return false;
                        }
                        catch (Exception ex)
                        {
                            ErrorMessage = ex.Message;
                            return false;
                        }
                    }
                    try
                    {
                        // Reached only when no matching row exists, since the update branch always
                        // returns.
                        var rc = conn.Insert(clientBarcode);
                        if (rc == 1)
                            return true;
                        return false;
                    }
                    catch (Exception ex)
                    {
                        ErrorMessage = ex.Message;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        ///     Finds Barcode in the Master table based on barcode
        /// </summary>
        /// <param name="barcode">The barcode value to find</param>
        /// <returns>The MasterBarcode record, or null if it was not found</returns>
        public static MasterBarcode GetMasterBarcodeByBarcode(string barcode, out string ErrorMessage)
        {
            ErrorMessage = "";
            try
            {
                using (var conn = new SQLiteConnection(DbPathMaster, true))
                {
                    // Returns null when not found and an empty MasterBarcode on error. With
                    // several selling quantities for one barcode, which row comes first is not
                    // ordered.
                    return conn.Table<MasterBarcode>().Where(p => p.BarCode == barcode).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return new MasterBarcode();
            }
        }

        /// <summary>
        ///     Delete a master barcode based off the barcode number.
        /// </summary>
        /// <param name="barcode">The barcode number</param>
        public static void DeleteBarcode(string barcode)
        {
            // set up the connection to the database
            using (var conn = new SQLiteConnection(DbPathMaster, true))
            {
                // delete the master barcodes paramaterized so we don't have to worry about sql injection
                conn.Execute("DELETE FROM MasterBarcode WHERE Barcode = ?", barcode);
            }
        }

        /// <summary>
        ///     Deletes a ClientBarcode by specified Row ID in ScannerClient.sqlite
        /// </summary>
        /// <param name="key">Unique Row ID, typically included in ClientBarcode returned from query to ClientBarcode</param>
        public static void DeleteClientBarCodeByKey(int key, out string ErrorMessage)
        {
            ErrorMessage = "";
            try
            {
                // set up the connection to the database
                using (var conn = new SQLiteConnection(DbPathClient, true))
                {
                    // delete the client barcode indicated by Row ID paramaterized so we don't have to worry about sql injection
                    conn.Execute("DELETE FROM ClientBarcode WHERE ID = ?", key);
                }
            }
            catch (Exception ex)
            {
                // ErrorMessage starts empty, so appending leaves just the exception text.
                ErrorMessage += ex.Message;
            }
        }

        /// <summary>
        ///     Finds all records in ClientBarcode, ClientVendor and ClientCategory tables in Client DB
        ///     where ClientNumber = client AND StoreName = store, and deletes them
        /// </summary>
        /// <param name="client">String Client number associated with a backup operation</param>
        /// <param name="store">Stirng Store Name associated wtih a backup operation</param>
        public static void DeleteAllClientDBInfo(string client, string store, out string error)
        {
            // Opening the connection is outside the try, so a failure to open throws to the caller
            // instead of setting error.
            using (var conn = new SQLiteConnection(DbPathClient, true))
            {
                try
                {
                    // The three deletes are separate statements; if a later one fails, earlier
                    // ones have already taken effect.
                    conn.Execute("DELETE FROM ClientBarcode WHERE ClientNumber = ? AND StoreName = ? ", client, store);
                    conn.Execute("DELETE FROM ClientVendor WHERE ClientNumber = ? AND StoreName = ? ", client, store);
                    conn.Execute("DELETE FROM ClientCategory WHERE ClientNumber = ? AND StoreName = ? ", client, store);
                    error = "";
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }
        }

        /// <summary>
        ///     Deletes the ClientCategory rows of one client and store with the given category name
        /// </summary>
        public static void DeleteCategoryByName(string client, string store, string category)
        {
            using (var conn = new SQLiteConnection(DbPathClient, true))
            {
                conn.Execute("DELETE FROM ClientCategory WHERE ClientNumber = ? AND StoreName = ? AND Category = ? ",
                    client, store, category);
            }
        }

        public static void DeleteAllClientBarcode(string client, string vendor, string store)
        {
            using (var conn = new SQLiteConnection(DbPathClient, true))
            {
                // Arguments are bound in placeholder order (client, store, vendor), which differs
                // from the parameter order of this method.
                conn.Execute("DELETE FROM ClientBarcode WHERE ClientNumber = ? AND StoreName = ? AND VendorCode =  ? ",
                    client, store, vendor);
            }
        }

        /// <summary>
        ///     Deletes MasterBarcode row in Scanner.sqlite database where Row ID == passed in Id
        /// </summary>
        /// <param name="Id">integer representing Row ID in Scanner.sqlite database</param>
        public static void DeleteMasterBarcodeByID(int Id)
        {
            // set up the connection to the database
            using (var conn = new SQLiteConnection(DbPathMaster, true))
            {
                // delete the master barcode paramaterized so we don't have to worry about sql injection
                conn.Execute("DELETE FROM MasterBarcode WHERE Id = ?", Id);
            }
        }

        /// <summary>
        ///     Saves the barcode we have found in pulled from param, and either inserts it into the table
        ///     Or updates it if the table already has found the value.
        /// </summary>
        /// <param name="masterBarcode">The barcode record </param>
        public static void SaveBarcode(MasterBarcode masterBarcode)
        {
            // open up the connection
            using (var conn = new SQLiteConnection(DbPathMaster, true))
            {
                // if we don't have an id, which should be the standard case as this is set at the DB level via Autoincrement, then insert
                if (masterBarcode.Id == 0)
                {
                    // insert the record into the database
                    conn.Insert(masterBarcode);
                }
                else
                {
                    // otherwise update it
                    conn.Update(masterBarcode);
                }
            }
        }
    }
}
