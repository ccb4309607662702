/*
 * Keeps a temporary SQLite database of receiving transactions, resolving its file path once
 * through the platform file service. Each operation opens its own connection, which creates the
 * header and item tables if needed, and disposes it when done. Headers are upserted and items are
 * always inserted. Failures come back as an enum or bool plus a message instead of propagating.
 * The raw database file can also be read as bytes or deleted through the same file service.
 */
namespace Receiving
{
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using SQLite;

    public static class DALTemp
    {
        public const string TempName = "Temp.sqlite";
        /// <summary>
        /// Cached database path, empty until the first read of DbPathTemp fills it.
        /// </summary>
        static string dbPathTemp = string.Empty;

        /// <summary>
        /// Outcome of InsertUpdateInvoice; Error goes with a non-empty out message taken from the
        /// caught exception.
        /// </summary>
        public enum AddUpdateResult
        {
            Created,
            Updated,
            Error
        }

        /// <summary>
        /// Result of GetLocalDbContents: file bytes with a success flag and message; Contents is
        /// null when an exception is caught.
        /// </summary>
        public class ReturnType
        {
            public byte[] Contents { get; set; }
            public bool Successful { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// The returned connection object must be disposed of when you are
        /// finished with it in order to be sure that database file is not being accessed by
        /// two connections at the same time.
        /// </summary>
        static SQLiteConnection DbConnectionTemp
        {
            get
            {
                SQLiteConnection connection = null;
                try
                {
                    // Dates are stored as ticks. A failure here is thrown on, so callers' own try
                    // blocks report its real cause.
                    connection = new SQLiteConnection(DbPathTemp, storeDateTimeAsTicks: true);
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                    string stack = ex.StackTrace;
                    throw;
                }
                if (connection != null)
                {
                    try
                    {
                        connection.CreateTable<TransactionHeader>();
                        connection.CreateTable<TransactionItem>();
                    }
                    catch (Exception)
                    {
                        // just tables, no issues
                    }
                    // Mappings are requested even when the CreateTable calls above failed and
                    // their exception was swallowed.
                    connection.GetMapping(typeof(TransactionHeader));
                    connection.GetMapping(typeof(TransactionItem));
                }
                return connection;
            }
        }

        /// <summary>
        /// Upserts a header keyed on HeaderId, so callers must set HeaderId before calling. For
        /// example, with a stored row HeaderId 1, passing HeaderId 1 updates it and returns
        /// Updated, while HeaderId 2 is inserted and returns Created. Any exception, including one
        /// from opening the connection, yields Error and sets the message.
        /// </summary>
        public static AddUpdateResult InsertUpdateInvoice(out string ErrorMessage, TransactionHeader invoice)
        {
            ErrorMessage = "";
            AddUpdateResult result;

            try
            {
                using (var dbConnection = DbConnectionTemp)
                {
                    dbConnection.CreateTable<TransactionHeader>();
                    // FirstOrDefault returns null when no stored header has this HeaderId, which
                    // selects the insert branch.
                    TransactionHeader item = dbConnection.Table<TransactionHeader>()
                        .FirstOrDefault(p => p.HeaderId == invoice.HeaderId);
                    if (item != null)
                    {
                        invoice.HeaderId = item.HeaderId;
                        dbConnection.Update(invoice);
                        result = AddUpdateResult.Updated;
                    }
                    else
                    {
                        dbConnection.Insert(invoice);
                        result = AddUpdateResult.Created;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                result = AddUpdateResult.Error;
                return result;
            }
        }

        /// <summary>
        /// Inserts without checking for an existing item, so repeated calls add repeated rows.
        /// Returns true with an empty message, or false with the exception message. Both paths
        /// assign the out parameter.
        /// </summary>
        public static bool InsertLineItem(TransactionItem transactionItem, out string ErrorMessage)
        {
            // Items always created
            try
            {
                using (var dbConnection = DbConnectionTemp)
                {
                    dbConnection.CreateTable<TransactionHeader>();
                    dbConnection.Insert(transactionItem);
                    ErrorMessage = "";
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Path resolution may trigger the platform lookup; the result is whatever the file service
        /// reports.
        /// </summary>
        public static bool DeleteTempDb()
        {
            return DependencyService.Get<IFileIO>().DeleteFile(DbPathTemp);
        }

        /// <summary>
        /// Only exceptions are caught here; a read the file service reports as failed is passed
        /// through unchanged.
        /// </summary>
        public static ReturnType GetLocalDbContents()
        {
            ReturnType ret = new ReturnType();
            try
            {
                // The file read reports its own failure through its error and success outputs.
                ret.Contents = DependencyService.Get<IFileIO>().ReadFile(DbPathTemp, out string fileErrorMessage, out bool fileSuccessful);
                ret.ErrorMessage = fileErrorMessage;
                ret.Successful = fileSuccessful;
                return ret;
            }
            catch (Exception ex)
            {
                ret.Contents = null;
                ret.ErrorMessage = ex.Message;
                ret.Successful = false;
                return ret;
            }
        }

        static string DbPathTemp
        {
            // Resolves the path at most once per non-empty result; a null or empty answer is
            // retried on the next access.
            get
            {
                if (string.IsNullOrEmpty(dbPathTemp))
                {
                    dbPathTemp = DependencyService.Get<IFileIO>().GetDatabasePath(TempName);
                }
                return dbPathTemp;
            }
        }
    }
}
