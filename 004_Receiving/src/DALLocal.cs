/*
 * Wraps a single on-device SQLite file for the receiving app, reached through two kinds of
 * connection. One cached asynchronous connection serves the Task-returning methods. A fresh
 * synchronous connection is opened per call for the out-parameter methods, and each is disposed by
 * a using block. Both resolve the same file path once through the platform IFileIO service, and
 * most methods create the table they touch before turning a deferred table query into an
 * ObservableCollection while the connection is still open. Transaction headers own line items,
 * package counts and price changes through a shared HeaderId, and almost every failure comes back
 * as an error string, a StatusReport, an Error result or an empty collection, often with a
 * background Log row.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Receiving
{
    /// <summary>
    /// Static so that ToObservableCollection below can serve as an extension method; every member
    /// is shared process-wide, including the cached path and the cached async connection.
    /// </summary>
    public static class DALLocal
    {

        /// <summary>
        /// An empty string marks the path as not yet resolved; DbPathLocal fills it on first read
        /// and every later read reuses it.
        /// </summary>
        private static string dbPathLocal = string.Empty;
        /// <summary>
        /// File name handed to the platform IFileIO service, which turns it into the full on-device
        /// path; changing it points the app at a different, empty database file.
        /// </summary>
        public const string LocalName = "ReceivingLocal.sqlite";

        #region LocalDataConnections

        /// <summary>
        /// Backing field for the one asynchronous connection; it stays null until LocalConnection
        /// is first read.
        /// </summary>
        private static SQLiteAsyncConnection mylocalConnection;
        private static SQLiteAsyncConnection LocalConnection
        {
            get
            {
                // First use opens the async connection against DbPathLocal; later reads return the
                // same object, so all async methods in this class share one connection for the
                // life of the process.
                if (mylocalConnection == null)
                {
                    mylocalConnection = new SQLiteAsyncConnection(DbPathLocal);
                    return mylocalConnection;
                }
                else
                    return mylocalConnection;

            }
        }

        /// <summary>
        /// Both the async connection and every synchronous connection open this same path, so the
        /// async and sync methods read and write one database file.
        /// </summary>
        private static string DbPathLocal
        {
            get
            {
                if (string.IsNullOrEmpty(dbPathLocal))
                {
                    // Only runs while the cached path is empty; if the service returned an empty
                    // or null path, it would be asked again on the next read.
                    dbPathLocal = DependencyService.Get<IFileIO>().GetDatabasePath(LocalName);
                }
                return dbPathLocal;
            }
        }
        #endregion

        #region Generic Functions
        //Generic insert/update function...saves effort in the long run
        public static async Task<StatusReport> ExecuteDBAsync(string sql)
        {
            // Runs the SQL text as given, with no parameters, on the shared async connection. It
            // never throws: success yields Ok true and an empty message, and any exception, such
            // as a missing table (no table is created first), becomes Ok false with the
            // exception's message.
            StatusReport sR = new StatusReport();
            try
            {
                await LocalConnection.ExecuteAsync(sql);
                sR.Ok = true;
                sR.errorMessage = "";
            }

            catch (Exception ex)
            {
                sR.Ok = false;
                sR.errorMessage = ex.Message;

            }
            return sR;
        }
        #endregion

        #region Document Functions

        /// <summary>
        /// Removes every row but keeps the table; ClearTransactionLines and ClearPhysicalCount
        /// below do the same, and a table that was never created comes back as Ok false rather than
        /// an exception.
        /// </summary>
        public static async Task<StatusReport> ClearCompanies() { return await ExecuteDBAsync("DELETE FROM Company"); }

        public static async Task<StatusReport> ClearTransactionLines() { return await ExecuteDBAsync("DELETE FROM TransactionItem"); }

        public static async Task<StatusReport> ClearPhysicalCount() { return await ExecuteDBAsync("DELETE FROM TransactionItemPkgCount"); }

        /// <summary>
        /// Each call opens a fresh synchronous connection and closes it once the delete runs. A
        /// failure is logged, not thrown, as nothing awaits these.
        /// </summary>
        public static async void DeletePhysicalCountRecord(TransactionItemPkgCount myRec)
        {
            try
            {
                // The synchronous getter also ensures the Company, Store and Vendor tables exist,
                // but not TransactionItemPkgCount, so deleting before that table exists ends in
                // the catch below.
                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    // Deletes by primary key Id only; a record whose Id matches no row deletes
                    // nothing and is not reported as an error.
                    DbConnectionLocal.Execute("DELETE FROM TransactionItemPkgCount where Id = ?", myRec.Id);
                }
            }
            catch (Exception Ex)
            {
                await Log("Error DeletePhysicalCountRecord " + Ex.Message, Ex.StackTrace);
            }
        }

        /// <summary>
        /// Same pattern as DeletePhysicalCountRecord, but on the TransactionItem table: async void,
        /// so callers cannot await it or learn whether the row went away, and a failure only shows
        /// up as a Log entry.
        /// </summary>
        public static async void DeleteLotteryRecord(TransactionItem myRec)
        {
            try
            {
                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.Execute("DELETE FROM TransactionItem where Id = ?", myRec.Id);
                }
            }
            catch (Exception Ex)
            {
                await Log("Error DeleteLotteryRecord " + Ex.Message, Ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the CompanyId of the first company whose Name equals the argument exactly. When
        /// none matches, it returns the text "Company not found" in place of an ID, so callers tell
        /// the two cases apart by comparing against that text. The local StatusReport is filled but
        /// never returned.
        /// </summary>
        public static async Task<string> GetCompanyIDFromName(string name)
        {
            StatusReport sR = new StatusReport();
            // Creates Company if it is absent, so the lookup on a fresh database finds nothing
            // instead of throwing.
            await LocalConnection.CreateTableAsync<Company>();
            var result = await LocalConnection.Table<Company>().Where(p => p.Name == name).FirstOrDefaultAsync();
            if (result != null)
            {
                sR.Ok = true;
                return result.CompanyId;
            }
            else
            {
                sR.Ok = false;
                sR.errorMessage = "Company not found";
                return sR.errorMessage;

            }
        }

        /// <summary>
        /// Inserts without creating the table first or checking for an existing name, so a missing
        /// table or a constraint violation comes back as Ok false with the SQLite message.
        /// AddUpdateCompany, by contrast, matches on Name before inserting.
        /// </summary>
        public static async Task<StatusReport> InsertCompany(Company company)
        {
            StatusReport sR = new StatusReport();
            try
            {
                await LocalConnection.InsertAsync(company);
                sR.Ok = true;
                sR.errorMessage = "";
            }
            catch (Exception ex)
            {
                sR.Ok = false;
                sR.errorMessage = ex.Message;
            }
            return sR;
        }

        public static async Task<StatusReport> ClearStores() { return await ExecuteDBAsync("DELETE FROM Store"); }

        /// <summary>
        /// Async void, so the StatusReport from ExecuteDBAsync is discarded and the caller cannot
        /// wait for the delete to finish before, for example, reloading the log.
        /// </summary>
        public static async void ClearLog() { await ExecuteDBAsync("DELETE FROM Log"); }

        /// <summary>
        /// Returns log rows newest first by WhenOccurred. Errors give an empty collection and the
        /// message in ErrorMessage.
        /// </summary>
        public static ObservableCollection<Log> GetLog(out string ErrorMessage)
        {
            try
            {
                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<Log>();
                    // The query is only built here; it runs when ToObservableCollection enumerates
                    // it on the next lines, which must stay inside the using block or the query
                    // would hit a disposed connection.
                    var collection = DbConnectionLocal.Table<Log>().OrderByDescending(p => p.WhenOccurred);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                // The caller gets the message and an empty collection at once; the Log write runs
                // later on a thread-pool thread through the async connection, and a failure of
                // that write is not observed.
                Task.Run(async () => { await Log("Error GettingLog " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait

                return new ObservableCollection<Log>();
            }
        }

        /// <summary>
        /// Writes one Log row and then trims the table in the same call, so the log never holds
        /// much beyond three days of entries. Errors are returned in the StatusReport, never
        /// thrown, which lets the catch blocks elsewhere call it without a nested try.
        /// </summary>
        public static async Task<StatusReport> Log(string message, string stackTrace = null)
        {

            StatusReport sR = new StatusReport();
            Log newEntry = new Log();
            try
            {
                await LocalConnection.CreateTableAsync<Log>();
                // DateTime.Now is local time; the trim below compares against local time as well,
                // so both sides of the cutoff agree.
                newEntry.WhenOccurred = DateTime.Now;
                newEntry.WhatHappened = message;
                newEntry.StackTrace = stackTrace;
                await LocalConnection.InsertAsync(newEntry); //put log entry in
                // Prunes by age: a call at noon on day 10 deletes every entry stamped at or before
                // noon on day 7. The row just inserted is newer than the cutoff, so it survives.
                await LocalConnection.ExecuteAsync("DELETE FROM Log WHERE WhenOccurred <= ?", DateTime.Now.AddDays(-3));
                sR.Ok = true;
                sR.errorMessage = "";
            }
            catch (Exception ex)
            {
                sR.Ok = false;
                sR.errorMessage = ex.Message;
            }
            return sR;
        }

        /// <summary>
        /// Null in, null out; otherwise it enumerates the source once into a new collection. When
        /// the source is a deferred SQLite table query, this enumeration is what executes the SQL.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return source == null ? null : new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Returns the headers for one vendor ID in table order, or an empty collection when none
        /// match. It has no catch, so a database error reaches the caller as a faulted task.
        /// </summary>
        public static async Task<ObservableCollection<TransactionHeader>> TransactionHeaderByVendor(string vendorID)
        {
            await LocalConnection.CreateTableAsync<TransactionHeader>();

            ObservableCollection<TransactionHeader> collection = new ObservableCollection<TransactionHeader>();

            var result = LocalConnection.Table<TransactionHeader>().Where(p => p.VendorID == vendorID).ToListAsync();

            // Awaiting the task first means reading Result below does not block.
            await result;

            // The empty branch builds the same thing ToObservableCollection would give for an
            // empty list.
            if (result.Result.Any())
            {
                collection = result.Result.ToObservableCollection();
            }
            else
                collection = new ObservableCollection<TransactionHeader>();


            return collection;
        }



        /// <summary>
        /// Companies sorted by name. Any failure is logged and an empty collection returned, so an
        /// empty result does not by itself mean the table is empty.
        /// </summary>
        public static async Task<ObservableCollection<Company>> GetCompanies()
        {
            try
            {
                await LocalConnection.CreateTableAsync<Company>();
                List<Company> myCompanyList = new List<Company>();

                var lstCompany = LocalConnection.Table<Company>().OrderBy(p => p.Name).ToListAsync();

                await lstCompany;

                return lstCompany.Result.ToObservableCollection();
            }
            catch (Exception Ex)
            {
                await Log("Error GetCompanies " + Ex.Message, Ex.StackTrace);
                return new ObservableCollection<Company>();
            }
        }

        /// <summary>
        /// A null company returns every store sorted by name; otherwise only stores whose CompanyID
        /// equals that company's CompanyId. Errors are logged and produce an empty collection.
        /// </summary>
        public static async Task<ObservableCollection<Store>> GetStores(Company myCompany = null)
        {
            try
            {
                await LocalConnection.CreateTableAsync<Store>();
                List<Store> myStoreList = new List<Store>();
                if (myCompany != null)
                {
                    var lstSites = LocalConnection.Table<Store>().OrderBy(p => p.Name).Where(p => p.CompanyID == myCompany.CompanyId).ToListAsync();
                    await lstSites;
                    return lstSites.Result.ToObservableCollection();

                }
                else
                {
                    var lstSites = LocalConnection.Table<Store>().OrderBy(p => p.Name).ToListAsync();
                    await lstSites;
                    return lstSites.Result.ToObservableCollection();
                }

            }
            catch (Exception Ex)
            {
                await Log("Error GetStores " + Ex.Message, Ex.StackTrace);
                return new ObservableCollection<Store>();
            }
        }



        /// <summary>
        /// Outcome of the add-or-update methods below. AddUpdateVendor and AddUpdateCompany start
        /// from Error, so any path that does not reach Created or Updated reports Error.
        /// </summary>
        public enum AddUpdateResult
        {
            Created,
            Updated,
            Error

        }



        /// <summary>
        /// Upserts a vendor keyed on its Name. An existing name is updated, with the stored
        /// VendorID copied onto the incoming object. A new name is inserted with a freshly
        /// generated GUID string as VendorID. In both cases the passed object is modified, and
        /// errors go back through ErrorMessage without being logged.
        /// </summary>
        public static AddUpdateResult AddUpdateVendor(out string ErrorMessage, Vendor myVendor)
        {

            AddUpdateResult result = AddUpdateResult.Error;
            ErrorMessage = "";
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<Vendor>();
                    // FirstOrDefault on the table query runs at once and stops at the first match,
                    // so if two rows share a name, only the first one found is used.
                    Vendor vendorFound = DbConnectionLocal.Table<Vendor>().FirstOrDefault(p => p.Name == myVendor.Name);

                    if (vendorFound != null)
                    {

                        myVendor.VendorID = vendorFound.VendorID;
                        DbConnectionLocal.Update(myVendor);
                        result = AddUpdateResult.Updated;
                    }
                    else
                    {
                        // Any VendorID the caller already set is overwritten on insert with a
                        // 36-character GUID string with dashes.
                        myVendor.VendorID = Guid.NewGuid().ToString();
                        DbConnectionLocal.Insert(myVendor);
                        result = AddUpdateResult.Created;

                    }
                }

            }



            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                result = AddUpdateResult.Error;

            }

            return result;
        }

        /// <summary>
        /// Upserts a company keyed on Name, in the same shape as AddUpdateVendor. On a match, the
        /// stored Id is copied onto the incoming object before Update. On no match, a new GUID
        /// string is written into CompanyId and the object is inserted.
        /// </summary>
        public static AddUpdateResult AddUpdateCompany(out string ErrorMessage, Company myCompany)
        {

            AddUpdateResult result = AddUpdateResult.Error;
            ErrorMessage = "";
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<Company>();

                    Company companyFound = DbConnectionLocal.Table<Company>().FirstOrDefault(p => p.Name == myCompany.Name);

                    if (companyFound != null)
                    {

                        myCompany.Id = companyFound.Id;
                        DbConnectionLocal.Update(myCompany);
                        result = AddUpdateResult.Updated;
                    }
                    else
                    {
                        myCompany.CompanyId = Guid.NewGuid().ToString();
                        DbConnectionLocal.Insert(myCompany);
                        result = AddUpdateResult.Created;

                    }
                }

            }



            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                result = AddUpdateResult.Error;

            }

            return result;
        }






        /// <summary>
        /// Deletes one transaction: its line items, package counts and price changes, then the
        /// header itself, all matched on HeaderId. The tables are created first, so on a fresh
        /// database the deletes succeed with nothing to remove instead of throwing.
        /// </summary>
        public static bool DeleteTransactionAndChildren(out string ErrorMessage, int transactionHeaderID)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();
                    DbConnectionLocal.CreateTable<TransactionItem>();
                    DbConnectionLocal.CreateTable<TransactionPriceChange>();
                    DbConnectionLocal.CreateTable<TransactionItemPkgCount>();

                    // Each Execute commits on its own, so if a later statement throws, the rows
                    // already deleted stay deleted and the method returns false with the header
                    // possibly still present. Children go first so the header is the last thing to
                    // disappear.
                    DbConnectionLocal.Execute("DELETE FROM TransactionItem WHERE HeaderId = ?", transactionHeaderID);
                    DbConnectionLocal.Execute("DELETE FROM TransactionItemPkgCount WHERE HeaderId = ?", transactionHeaderID);
                    DbConnectionLocal.Execute("DELETE FROM TransactionPriceChange WHERE HeaderId = ?", transactionHeaderID);
                    DbConnectionLocal.Execute("DELETE FROM TransactionHeader WHERE HeaderId = ?", transactionHeaderID);

                    ErrorMessage = "";
                    return true;
                }
            }
            catch (Exception Ex)
            {
                Task.Run(async () => { await Log("Error deleting transaction information " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                ErrorMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes every header of the given type. Only headers are deleted; line items, counts and
        /// price changes carrying those HeaderIds stay in their tables. Failures are not logged
        /// here.
        /// </summary>
        public static bool DeleteTransactionHeaderByType(out string ErrorMessage, String transactionType)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();

                    DbConnectionLocal.Execute("DELETE FROM TransactionHeader WHERE TransactionType = ?", transactionType);
                    ErrorMessage = "";
                    return true;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Looks up a header by HeaderId. A missing header still returns true with transFound null.
        /// Only an exception returns false, and then transFound is a new empty TransactionHeader,
        /// so callers must check both the result and null.
        /// </summary>
        public static bool GetInvoice(out string ErrorMessage, int transactionHeaderID, out TransactionHeader transFound)
        {

            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();


                    var collection = DbConnectionLocal.Table<TransactionHeader>().Where(p => p.HeaderId == transactionHeaderID);
                    ErrorMessage = "";
                    transFound = collection.FirstOrDefault();
                    return true;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                transFound = new TransactionHeader();
                return false;
            }
        }

        /// <summary>
        /// Same as the overload above, but the header's VendorID must also match, so a known header
        /// under a different vendor comes back as null with true.
        /// </summary>
        public static bool GetInvoice(out string ErrorMessage, int transactionHeaderID, string vendorID, out TransactionHeader transFound)
        {

            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();

                    var collection = DbConnectionLocal.Table<TransactionHeader>().Where(p => p.VendorID == vendorID && p.HeaderId == transactionHeaderID);
                    ErrorMessage = "";
                    transFound = collection.FirstOrDefault();
                    return true;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                transFound = new TransactionHeader();
                return false;
            }
        }


        /// <summary>
        /// Three invoice sort keys, private to this class.
        /// </summary>
        private enum InvoiceSortCriteria
        {
            InvoiceNumber,
            Vendor,
            InvoiceTotal
        }

        /// <summary>
        /// Completed invoices of one transaction type, sorted by InvoiceNumber. Errors are logged
        /// in the background and yield an empty collection with the message in ErrorMessage.
        /// </summary>
        public static ObservableCollection<TransactionHeader> GetAllCompleteInvoices(out string ErrorMessage, string transactionType)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();


                    var collection = DbConnectionLocal.Table<TransactionHeader>().OrderBy(p => p.InvoiceNumber).Where(p => p.TransactionComplete == true && p.TransactionType == transactionType);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                Task.Run(async () => { await Log("Error GetAllInvoices " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                ErrorMessage = Ex.Message;
                return new ObservableCollection<TransactionHeader>();
            }
        }

        /// <summary>
        /// Completed invoices of every type, sorted by InvoiceNumber; otherwise identical to the
        /// overload above.
        /// </summary>
        public static ObservableCollection<TransactionHeader> GetAllCompleteInvoices(out string ErrorMessage)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();


                    var collection = DbConnectionLocal.Table<TransactionHeader>().OrderBy(p => p.InvoiceNumber).Where(p => p.TransactionComplete == true);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                Task.Run(async () => { await Log("Error GetAllInvoices " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                ErrorMessage = Ex.Message;
                return new ObservableCollection<TransactionHeader>();
            }
        }

        /// <summary>
        /// True when the header table holds at least one row of any type or state. Errors also
        /// return false, after a background log entry, so false does not prove the table is empty.
        /// </summary>
        public static bool AnyInvoicesExist()
        {
            try
            {
                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();
                    var collection = DbConnectionLocal.Table<TransactionHeader>().Select(p => p);

                    if (collection.Any())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
            }
            catch (Exception Ex)
            {
                Task.Run(async () => { await Log("Error GetAllInvoices " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait

                return false;
            }
        }

        /// <summary>
        /// Every header regardless of type or completion, sorted by InvoiceNumber.
        /// </summary>
        public static ObservableCollection<TransactionHeader> GetAllInvoices(out string ErrorMessage)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();


                    var collection = DbConnectionLocal.Table<TransactionHeader>().OrderBy(p => p.InvoiceNumber);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () =>
                {
                    await Log("Error GetAllInvoices " + Ex.Message, Ex.StackTrace);
                }); //intentionally don't wait

                return new ObservableCollection<TransactionHeader>();
            }
        }

        /// <summary>
        /// All headers of one transaction type, complete or not, sorted by InvoiceNumber.
        /// </summary>
        public static ObservableCollection<TransactionHeader> GetAllInvoices(out string ErrorMessage, string transactionType)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();
                    var collection = DbConnectionLocal.Table<TransactionHeader>().Where(p => p.TransactionType == transactionType).OrderBy(p => p.InvoiceNumber);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error GetAllInvoices " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                return new ObservableCollection<TransactionHeader>();
            }
        }

        /// <summary>
        /// Returns the line with that primary key, or null when none matches. On error it returns a
        /// new empty TransactionItem, not null, so a null result means only that nothing was found.
        /// </summary>
        public static TransactionItem GetLineItemById(out string ErrorMessage, int transactionLineID)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();

                    var itemFound = DbConnectionLocal.Table<TransactionItem>().FirstOrDefault(p => p.Id == transactionLineID);
                    ErrorMessage = "";
                    return itemFound;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return new TransactionItem();
            }
        }

        /// <summary>
        /// Looks for lines on one header whose OrderNumber equals von. Returns true with the
        /// matches, or false with an empty collection. ErrorMessage is empty when the query ran and
        /// holds the last exception text when every attempt failed.
        /// </summary>
        public static bool FindLocalTransactionItem(int transactionHeaderID, string von, out string ErrorMessage, out ObservableCollection<TransactionItem> foundItems)
        {

            // Counts failed attempts. Each failure sleeps 500 ms on the calling thread and tries
            // again with a new connection, so a database that keeps failing blocks the caller for
            // about 20 × 500 ms = 10 seconds before false is returned. A query that runs, with or
            // without matches, returns on that attempt.
            int numberofAttempts = 0; //somehow this is not multi-threaded so we have to do this
            do
            {
                try
                {

                    using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                    {
                        DbConnectionLocal.CreateTable<TransactionItem>();
                        var itemFound = DbConnectionLocal.Table<TransactionItem>().Where(p => p.HeaderId == transactionHeaderID && p.OrderNumber == von);

                        ErrorMessage = "";
                        if (itemFound.Any())
                        {
                            foundItems = itemFound.ToObservableCollection();
                            return true;
                        }
                        else
                        {
                            foundItems = new ObservableCollection<TransactionItem>();
                            return false;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                    foundItems = new ObservableCollection<TransactionItem>();

                    // Task.Delay(...).Wait() blocks the current thread rather than yielding, which
                    // matters if this is called from the UI thread.
                    Task.Delay(500).Wait(); // pause
                    numberofAttempts++;
                    // The return here and the loop condition both stop at 20 failures; the return
                    // after the loop is reached only if the loop ends some other way.
                    if (numberofAttempts == 20)
                    {
                        return false;

                    }
                }

            }
            while (numberofAttempts < 20);
            //don't think we'll ever get here
            return false;
        }

        /// <summary>
        /// Same retry scheme as the overload above, but it matches lines on the header by Barcode
        /// and an exact PurchaseQty. The same barcode at a different quantity, say 12 versus 24,
        /// counts as a different line here.
        /// </summary>
        public static bool FindLocalTransactionItem(int transactionHeaderID, string barcode, out string ErrorMessage, decimal purchaseQty, out ObservableCollection<TransactionItem> foundItems)
        {

            int numberofAttempts = 0; //somehow this is not multi-threaded so we have to do this
            do
            {
                try
                {

                    using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                    {
                        DbConnectionLocal.CreateTable<TransactionItem>();
                        var itemFound = DbConnectionLocal.Table<TransactionItem>().Where(p => p.HeaderId == transactionHeaderID && p.Barcode == barcode && p.PurchaseQty == purchaseQty);

                        ErrorMessage = "";
                        if (itemFound.Any())
                        {
                            foundItems = itemFound.ToObservableCollection();
                            return true;
                        }
                        else
                        {
                            foundItems = new ObservableCollection<TransactionItem>();
                            return false;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                    foundItems = new ObservableCollection<TransactionItem>();

                    Task.Delay(500).Wait(); // pause
                    numberofAttempts++;
                    if (numberofAttempts == 20)
                    {
                        return false;

                    }
                }

            }
            while (numberofAttempts < 20);
            //don't think we'll ever get here
            return false;
        }

        /// <summary>
        /// Returns the first line found for the header, or null when it has none; on error, a new
        /// empty TransactionItem.
        /// </summary>
        public static TransactionItem GetLineItemForInvoice(out string ErrorMessage, int transactionHeaderID, int transactionLineID)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();

                    var itemFound = DbConnectionLocal.Table<TransactionItem>().FirstOrDefault(p => p.HeaderId == transactionHeaderID);
                    ErrorMessage = "";
                    return itemFound;
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return new TransactionItem();
            }
        }

        /// <summary>
        /// Deletes one line only when both its HeaderId and Id match, so an Id belonging to another
        /// header is left alone. It returns true even when no row matched.
        /// </summary>
        public static bool DeleteLineItemFromInvoice(out string ErrorMessage, int transactionHeaderID, int transactionID)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();

                    DbConnectionLocal.Execute("DELETE FROM TransactionItem WHERE HeaderId = ? and Id = ?", transactionHeaderID, transactionID);
                    ErrorMessage = "";
                    return true;
                }
            }
            catch (Exception Ex)
            {
                Task.Run(async () => { await Log("Error DeleteLineItemFromInvoice " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                ErrorMessage = Ex.Message;
                return false;
            }
        }
        /// <summary>
        /// All package counts on the header with this barcode and an exact SellQty, newest first by
        /// Id, so element 0 is the most recent scan when any exist.
        /// </summary>
        public static ObservableCollection<TransactionItemPkgCount> FindAlreadyScannedPhysicalCountItemInvoice(out string ErrorMessage, int transactionHeaderID, string barcodeScanned, decimal SellQuantity)
        {


            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {

                    DbConnectionLocal.CreateTable<TransactionItemPkgCount>();
                    var itemFound = DbConnectionLocal.Table<TransactionItemPkgCount>().Where(p => p.HeaderId == transactionHeaderID && p.Barcode == barcodeScanned && p.SellQty == SellQuantity).OrderByDescending(p => p.Id);



                    ErrorMessage = "";
                    return itemFound.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error FindAlreadyScannedPhysicalCountItem " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait

                return new ObservableCollection<TransactionItemPkgCount>();
            }
        }

        /// <summary>
        /// Every line item across all headers, newest first by Id; errors give an empty collection
        /// and are not logged.
        /// </summary>
        public static ObservableCollection<TransactionItem> GetAllLineItems(out string ErrorMessage)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();

                    var transactionItems = DbConnectionLocal.Table<TransactionItem>().OrderByDescending(p => p.Id);


                    ErrorMessage = "";
                    return transactionItems.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                return new ObservableCollection<TransactionItem>();
            }
        }




        /// <summary>
        /// Every line item, oldest first by Id. Unlike the overload above it has no catch, so an
        /// open or query failure throws to the caller.
        /// </summary>
        public static ObservableCollection<TransactionItem> GetAllLineItems()
        {
            using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
            {
                DbConnectionLocal.CreateTable<TransactionItem>();
                var transactionItems = DbConnectionLocal.Table<TransactionItem>().OrderBy(p => p.Id);
                return transactionItems.ToObservableCollection();
            }
        }




        /// <summary>
        /// Lines for one header ordered by Id, ascending when ascending is true and descending
        /// otherwise; the two branches differ only in sort direction.
        /// </summary>
        public static ObservableCollection<TransactionItem> GetLineItemsForInvoice(out string ErrorMessage, int transactionHeaderID, bool ascending)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();
                    if (ascending)
                    {
                        var transactionItems = DbConnectionLocal.Table<TransactionItem>().Where(p => p.HeaderId == transactionHeaderID).OrderBy(p => p.Id);

                        ErrorMessage = "";
                        return transactionItems.ToObservableCollection();
                    }
                    else
                    {
                        var transactionItems = DbConnectionLocal.Table<TransactionItem>().Where(p => p.HeaderId == transactionHeaderID).OrderByDescending(p => p.Id);

                        ErrorMessage = "";
                        return transactionItems.ToObservableCollection();

                    }
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error GetLineItemsForInvoice " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                return new ObservableCollection<TransactionItem>();
            }
        }

        /// <summary>
        /// Same shape as GetLineItemsForInvoice, over the package-count table: the flag picks
        /// oldest-first or newest-first by Id.
        /// </summary>
        public static ObservableCollection<TransactionItemPkgCount> GetCountsForInvoice(out string ErrorMessage, int transactionHeaderID, bool ascending)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItemPkgCount>();
                    if (ascending)
                    {
                        var transactionItems = DbConnectionLocal.Table<TransactionItemPkgCount>().Where(p => p.HeaderId == transactionHeaderID).OrderBy(p => p.Id);

                        ErrorMessage = "";
                        return transactionItems.ToObservableCollection();
                    }
                    else
                    {
                        var transactionItems = DbConnectionLocal.Table<TransactionItemPkgCount>().Where(p => p.HeaderId == transactionHeaderID).OrderByDescending(p => p.Id);

                        ErrorMessage = "";
                        return transactionItems.ToObservableCollection();

                    }
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error GetCountsForInvoice " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                return new ObservableCollection<TransactionItemPkgCount>();
            }
        }



        /// <summary>
        /// Price changes for one header, newest first by Id; errors are logged in the background
        /// and give an empty collection.
        /// </summary>
        public static ObservableCollection<TransactionPriceChange> GetPriceChangesForInvoice(out string ErrorMessage, int transactionHeaderID)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionPriceChange>();
                    var transactionItems = DbConnectionLocal.Table<TransactionPriceChange>().Where(p => p.HeaderId == transactionHeaderID).OrderByDescending(p => p.Id);

                    ErrorMessage = "";
                    return transactionItems.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error GetPriceChangesForInvoice " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                return new ObservableCollection<TransactionPriceChange>();
            }
        }


        #endregion

        #region Physical Count Functions

        /// <summary>
        /// Opens a plain SQLiteConnection instead of the DbConnectionLocal getter and creates no
        /// table, so on a database where SimplePhysicalCountData was never created, the DELETE
        /// throws and the method returns false after logging.
        /// </summary>
        public static bool ClearSimplePhysicalCountData()
        {
            try
            {
                using (var DbConnectionLocal = new SQLiteConnection(DbPathLocal))
                {
                    DbConnectionLocal.Execute("DELETE FROM SimplePhysicalCountData");
                    return true;
                }
            }
            catch (Exception e)
            {
                Task.Run(async () => { await Log("Error ClearSimplePhysicalCountData " + e.Message, e.StackTrace); }); //intentionally don't wait
                return false;
            }
        }
        /// <summary>
        /// Same as ClearSimplePhysicalCountData, but empties TransactionPriceChange across all
        /// headers.
        /// </summary>
        public static bool ClearPriceChangeData()
        {
            try
            {
                using (var DbConnectionLocal = new SQLiteConnection(DbPathLocal))
                {
                    DbConnectionLocal.Execute("DELETE FROM TransactionPriceChange");
                    return true;
                }
            }
            catch (Exception e)
            {
                Task.Run(async () => { await Log("Error ClearPriceChangeData " + e.Message, e.StackTrace); }); //intentionally don't wait
                return false;
            }
        }
        /// <summary>
        /// Deletes one store's rows one at a time by Id rather than with a single statement. A
        /// store with no rows deletes nothing and still returns true. The table is not created
        /// first, so a missing table ends in the catch.
        /// </summary>
        public static bool ClearSimplePhysicalCountDataByStore(string StoreID, out string ErrorMessage)
        {
            try
            {
                using (var DbConnectionLocal = new SQLiteConnection(DbPathLocal))
                {
                    var foundItems = DbConnectionLocal.Table<SimplePhysicalCountData>().Where(p => p.StoreID == StoreID);
                    foreach (var item in foundItems)
                    {
                        // Each Delete call is its own statement, so a failure partway leaves the
                        // earlier rows deleted.
                        DbConnectionLocal.Delete<SimplePhysicalCountData>(item.Id);
                    }

                    ErrorMessage = "";
                    return true;
                }
            }


            catch (Exception e)
            {
                Task.Run(async () => { await Log("Error ClearSimplePhysicalCountDataByStore " + e.Message, e.StackTrace); }); //intentionally don't wait
                ErrorMessage = e.Message;
                return false;
            }

        }

        /// <summary>
        /// Rows for this store and barcode, newest first by Id, so element 0 is the latest.
        /// </summary>
        public static ObservableCollection<SimplePhysicalCountData> FindExistingSimplePhysicalCountRecord(out string ErrorMessage, string storeID, string barcodeToFind)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<SimplePhysicalCountData>();

                    var collection = DbConnectionLocal.Table<SimplePhysicalCountData>().Where(p => p.Barcode == barcodeToFind && p.StoreID == storeID).OrderByDescending(p => p.Id);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error FindExistingSimplePhysicalCountRecord " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                return new ObservableCollection<SimplePhysicalCountData>();
            }
        }
        /// <summary>
        /// All rows for a store in table order, with no sort applied.
        /// </summary>
        public static ObservableCollection<SimplePhysicalCountData> GetAllSimplePhysicalCountDataForStore(string StoreID, out string ErrorMessage)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<SimplePhysicalCountData>();
                    var collection = DbConnectionLocal.Table<SimplePhysicalCountData>().Where(p => p.StoreID == StoreID);

                    ErrorMessage = "";
                    return collection.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error GetAllSimplePhysicalCountDataForStore " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                return new ObservableCollection<SimplePhysicalCountData>();
            }
        }

        /// <summary>
        /// With addOnly false, it upserts keyed on StoreID plus Barcode: a match has its Id copied
        /// onto dataToInsert and is overwritten, and no match inserts. With addOnly true it always
        /// inserts, which can leave several rows for one barcode;
        /// FindExistingSimplePhysicalCountRecord later returns those newest first.
        /// </summary>
        public static AddUpdateResult InsertSimplePhysicalCountRecord(out string ErrorMessage, SimplePhysicalCountData dataToInsert, bool addOnly = false)
        {

            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<SimplePhysicalCountData>();


                    if (!addOnly)
                    {
                        // If duplicates already exist from addOnly inserts, only the first one
                        // found is updated.
                        SimplePhysicalCountData dataFound = DbConnectionLocal.Table<SimplePhysicalCountData>().FirstOrDefault(p => p.StoreID == dataToInsert.StoreID && p.Barcode == dataToInsert.Barcode);

                        if (dataFound != null)
                        {

                            dataToInsert.Id = dataFound.Id;
                            DbConnectionLocal.Update(dataToInsert);
                            result = AddUpdateResult.Updated;
                        }
                        else
                        {

                            DbConnectionLocal.Insert(dataToInsert);
                            result = AddUpdateResult.Created;

                        }
                    }
                    else
                    {//just add a record
                        DbConnectionLocal.Insert(dataToInsert);
                        result = AddUpdateResult.Created;
                    }


                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error InsertSimplePhysicalCountRecord " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                result = AddUpdateResult.Error;

            }
            return result;
        }


        /// <summary>
        /// Upserts a scanned line keyed on Barcode, VendorItemID and the header. The header ID is
        /// written onto the item before either path, so the inserted or updated row always belongs
        /// to transactionHeaderID.
        /// </summary>
        public static AddUpdateResult InsertUpdateItemLineScanned(out string ErrorMessage, int transactionHeaderID, TransactionItem transactionItem)
        {

            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();
                    string errormessagetemp;
                    var existingItems = GetLineItemsForInvoice(out errormessagetemp, transactionHeaderID, false);
                    // Matches on the caller's header, not on the item's own HeaderId, and takes
                    // the first hit. A found row lends its Id so that Update replaces that row
                    // wholesale with the incoming values.
                    TransactionItem itemFound = DbConnectionLocal.Table<TransactionItem>().FirstOrDefault(p => p.Barcode == transactionItem.Barcode && p.VendorItemID == transactionItem.VendorItemID && p.HeaderId == transactionHeaderID);
                    transactionItem.HeaderId = transactionHeaderID;
                    if (itemFound != null)
                    {

                        transactionItem.Id = itemFound.Id;
                        DbConnectionLocal.Update(transactionItem);
                        result = AddUpdateResult.Updated;
                    }
                    else
                    {

                        DbConnectionLocal.Insert(transactionItem);
                        result = AddUpdateResult.Created;

                    }
                }

            }



            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error InsertUpdateItemLineScanned " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                result = AddUpdateResult.Error;

            }
            return result;
        }

        /// <summary>
        /// Upserts a price change keyed on ItemPkgID within the header. An existing row keeps all
        /// its stored fields except Price. A new row gets its HeaderId set and is inserted whole.
        /// </summary>
        public static AddUpdateResult InsertUpdatePriceChange(out string ErrorMessage, int transactionHeaderID, TransactionPriceChange transactionPriceChange)
        {

            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionPriceChange>();
                    TransactionPriceChange itemFound = DbConnectionLocal.Table<TransactionPriceChange>().FirstOrDefault(p => p.ItemPkgID == transactionPriceChange.ItemPkgID && p.HeaderId == transactionHeaderID);

                    if (itemFound != null)
                    {

                        itemFound.Price = transactionPriceChange.Price;

                        // Update returns the number of rows changed; anything other than exactly 1
                        // is reported as Error, with ErrorMessage left empty.
                        if (DbConnectionLocal.Update(itemFound) == 1)
                        {
                            result = AddUpdateResult.Updated;
                        }
                        else
                        {
                            result = AddUpdateResult.Error;
                        }
                    }
                    else
                    {
                        transactionPriceChange.HeaderId = transactionHeaderID;
                        DbConnectionLocal.Insert(transactionPriceChange);
                        result = AddUpdateResult.Created;

                    }
                }

            }



            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error InsertUpdatePriceChange " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                result = AddUpdateResult.Error;

            }
            return result;
        }
        /// <summary>
        /// Price changes for a package ID across every header, in table order.
        /// </summary>
        public static ObservableCollection<TransactionPriceChange> FindExistingPriceChange(out string ErrorMessage, string itemPackageID)
        {
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionPriceChange>();
                    var itemFound = DbConnectionLocal.Table<TransactionPriceChange>().Where(p => p.ItemPkgID == itemPackageID);

                    ErrorMessage = "";
                    return itemFound.ToObservableCollection();
                }
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error Find Existing Price Change Record " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait

                return new ObservableCollection<TransactionPriceChange>();
            }
        }

        /// <summary>
        /// Adds or updates an invoice line. An update needs a row matching the item's own HeaderId,
        /// OrderNumber and Barcode, with Id equal to ExistingPrimaryKey; forceAdd true skips the
        /// update and always inserts. Before updating, the stored price and cost are compared with
        /// the incoming ones to set the change flags.
        /// </summary>
        public static AddUpdateResult InsertUpdateItemLine(out string ErrorMessage, int transactionHeaderID, TransactionItem transactionItem, int ExistingPrimaryKey, bool forceAdd = false)
        {

            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();
                    // This lookup uses transactionItem.HeaderId, while the insert branch below
                    // assigns transactionHeaderID. When the two differ, no existing row can match
                    // and a new line is inserted.
                    TransactionItem itemFound = DbConnectionLocal.Table<TransactionItem>().FirstOrDefault(p => p.HeaderId == transactionItem.HeaderId && p.OrderNumber == transactionItem.OrderNumber && p.Id == ExistingPrimaryKey && p.Barcode == transactionItem.Barcode);

                    if (itemFound != null && forceAdd == false)
                    {
                        if (itemFound != null)
                        {
                            decimal tempPrice = itemFound.Price;
                            decimal tempCost = itemFound.Cost;
                            // Example: a stored Price of 2.99 and an incoming 3.49 sets
                            // PriceChangeFlag, while equal costs leave CostChangeFlag as the
                            // caller passed it. The flags are only ever set to true here, never
                            // cleared.
                            if (transactionItem.Price != tempPrice)
                            {
                                transactionItem.PriceChangeFlag = true;

                            }

                            if (transactionItem.Cost != tempCost)
                            {
                                transactionItem.CostChangeFlag = true;

                            }
                        }
                        // This Id comes from the found row, which equals ExistingPrimaryKey
                        // because that was part of the match.
                        transactionItem.Id = itemFound.Id;
                        DbConnectionLocal.Update(transactionItem);
                        result = AddUpdateResult.Updated;
                    }
                    else
                    {
                        transactionItem.HeaderId = transactionHeaderID;
                        DbConnectionLocal.Insert(transactionItem);
                        result = AddUpdateResult.Created;

                    }
                }

            }



            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error InsertUpdateItemLine " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                result = AddUpdateResult.Error;

            }
            return result;
        }

        /// <summary>
        /// Upserts a lottery receipt keyed on instant game ID, game number, pack number and header;
        /// addOnly true always inserts. Errors are returned in ErrorMessage without a Log entry.
        /// </summary>
        public static AddUpdateResult InsertUpdateLotteryReceivingTransactionByInstantGameNumber(out string ErrorMessage, int transactionHeaderID, TransactionItem transactionLotteryReceipt, bool addOnly = false)
        {
            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItem>();
                    if (!addOnly)
                    {

                        TransactionItem itemFound = DbConnectionLocal.Table<TransactionItem>().FirstOrDefault(p => p.LotteryInstantGameID == transactionLotteryReceipt.LotteryInstantGameID && p.LotteryInstantGameNumber == transactionLotteryReceipt.LotteryInstantGameNumber && p.HeaderId == transactionHeaderID && p.LotteryInstantGamePackNumber == transactionLotteryReceipt.LotteryInstantGamePackNumber);

                        if (itemFound != null)
                        {

                            transactionLotteryReceipt.Id = itemFound.Id;
                            DbConnectionLocal.Update(transactionLotteryReceipt);
                            result = AddUpdateResult.Updated;
                        }
                        else
                        {

                            // The insert keeps whatever HeaderId the record already carries;
                            // transactionHeaderID is used only for the lookup above.
                            DbConnectionLocal.Insert(transactionLotteryReceipt);
                            result = AddUpdateResult.Created;

                        }
                    }

                    else
                    {//just add a record
                        DbConnectionLocal.Insert(transactionLotteryReceipt);
                        result = AddUpdateResult.Created;
                    }



                }
            }



            catch (Exception Ex)

            {
                ErrorMessage = Ex.Message;
                result = AddUpdateResult.Error;

            }
            return result;
        }
        /// <summary>
        /// Upserts a package count. The match requires the incoming record's own Id as well as
        /// header, barcode and SellQty. So only a record first loaded from the table, with its Id
        /// filled, can take the update path; a new record inserts. Errors are not logged.
        /// </summary>
        public static AddUpdateResult InsertUpdateTransactionCountByBarcode(out string ErrorMessage, int transactionHeaderID, TransactionItemPkgCount transactionItemCount, bool addOnly = false)
        {
            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionItemPkgCount>();

                    if (!addOnly)
                    {

                        TransactionItemPkgCount itemFound = DbConnectionLocal.Table<TransactionItemPkgCount>().FirstOrDefault(p => p.Id == transactionItemCount.Id && p.HeaderId == transactionHeaderID && p.Barcode == transactionItemCount.Barcode && p.SellQty == transactionItemCount.SellQty);

                        if (itemFound != null)
                        {

                            transactionItemCount.Id = itemFound.Id;
                            DbConnectionLocal.Update(transactionItemCount);
                            result = AddUpdateResult.Updated;
                        }
                        else
                        {

                            // As in the lottery method, the insert does not assign
                            // transactionHeaderID; the record's own HeaderId is stored.
                            DbConnectionLocal.Insert(transactionItemCount);
                            result = AddUpdateResult.Created;

                        }
                    }

                    else
                    {//just add a record
                        DbConnectionLocal.Insert(transactionItemCount);
                        result = AddUpdateResult.Created;
                    }



                }
            }



            catch (Exception Ex)

            {
                ErrorMessage = Ex.Message;
                result = AddUpdateResult.Error;

            }
            return result;
        }


        /// <summary>
        /// Upserts a header keyed on HeaderId. A stored header with the same value is overwritten
        /// wholesale by Update; otherwise the object is inserted. Errors are logged in the
        /// background and reported as Error.
        /// </summary>
        public static AddUpdateResult InsertUpdateInvoice(out string ErrorMessage, TransactionHeader invoice)
        {

            ErrorMessage = "";
            AddUpdateResult result;
            try
            {

                using (var DbConnectionLocal = DALLocal.DbConnectionLocal)
                {
                    DbConnectionLocal.CreateTable<TransactionHeader>();
                    TransactionHeader itemFound = DbConnectionLocal.Table<TransactionHeader>().FirstOrDefault(p => p.HeaderId == invoice.HeaderId);

                    if (itemFound != null)
                    {

                        invoice.HeaderId = itemFound.HeaderId;
                        DbConnectionLocal.Update(invoice);
                        result = AddUpdateResult.Updated;
                    }
                    else
                    {

                        DbConnectionLocal.Insert(invoice);
                        result = AddUpdateResult.Created;
                    }

                }
            }



            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                Task.Run(async () => { await Log("Error InsertUpdateInvoice " + Ex.Message, Ex.StackTrace); }); //intentionally don't wait
                result = AddUpdateResult.Error;

            }
            return result;
        }



        /// <summary>
        /// Inserts a store after making sure the table exists. No lookup is done, so two calls with
        /// the same store add two rows unless the table's own constraints reject the second.
        /// </summary>
        public static async Task<StatusReport> InsertStore(Store store)
        {
            StatusReport sR = new StatusReport();
            try
            {
                await LocalConnection.CreateTableAsync<Store>();
                await LocalConnection.InsertAsync(store);
                sR.Ok = true;
                sR.errorMessage = "";
            }
            catch (Exception ex)
            {
                sR.Ok = false;
                sR.errorMessage = ex.Message;
            }
            return sR;
        }

        /// <summary>
        /// Result of the async methods: Ok reports success, and errorMessage carries the exception
        /// text on failure or an empty string on success.
        /// </summary>
        public class StatusReport
        {
            public bool Ok;
            public string errorMessage;


        }

        #endregion

        #region local db connection functions

        /// <summary>
        /// Each read opens a new synchronous connection, so callers must dispose it, which the
        /// using blocks do. If opening throws, the error is thrown on into the caller's own try.
        /// </summary>
        private static SQLiteConnection DbConnectionLocal
        {
            get
            {
                SQLiteConnection Connection = null;
                try
                {
                    Connection = new SQLiteConnection(DbPathLocal);
                }
                catch (Exception)
                {
                    throw;
                }

                if (Connection != null)
                {
                    try
                    {
                        // Makes sure these three tables exist on every open, so reads of
                        // companies, stores or vendors through this connection find them even on a
                        // fresh database file. A failure here is ignored and the connection is
                        // still returned.
                        Connection.CreateTable<Company>();
                        Connection.CreateTable<Store>();
                        Connection.CreateTable<Vendor>();
                    }
                    catch (Exception)
                    {
                    }
                    // Builds or fetches the column mappings for the same three types on this
                    // connection; the other tables get theirs when their own CreateTable or Table
                    // calls run.
                    Connection.GetMapping(typeof(Company));
                    Connection.GetMapping(typeof(Store));
                    Connection.GetMapping(typeof(Vendor));
                }
                return Connection;
            }
        }


        #endregion




        #region SQLite Debug Functions

        /// <summary>
        /// Result of GetLocalDbContents. On success, ErrorMessage carries the file name returned by
        /// IFileIO rather than an error.
        /// </summary>
        public class ReturnType
        {
            public byte[] Contents { get; set; }
            public bool Successful { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Reads the whole database file into memory through IFileIO. Successful mirrors whether
        /// the file exists; any exception yields null Contents, the message in ErrorMessage and
        /// Successful false.
        /// </summary>
        public static ReturnType GetLocalDbContents()
        {

            ReturnType reReturn = new ReturnType();


            try
            {
                string fileName;
                bool fileExists;
                // The cached async connection may still be open on this file; what IFileIO reads
                // is the file as it stands on disk at that moment.
                reReturn.Contents = DependencyService.Get<IFileIO>().ReadFile(DbPathLocal, out fileName, out fileExists);
                reReturn.ErrorMessage = fileName;
                reReturn.Successful = fileExists;
                return reReturn;

            }
            catch (Exception e)
            {
                reReturn.Contents = null;
                reReturn.ErrorMessage = e.Message;
                reReturn.Successful = false;
                return reReturn;
            }
        }
        #endregion



    }
}
