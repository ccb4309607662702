// Stand-in for the back office's web service: the ScannerWebServiceSoap operations the app calls,
// working on the data folder (backoffice.json in; Export/ holds masters being sent, emptied at start;
// Received/ keeps what the app sends).
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Newtonsoft.Json;
using SQLite;

namespace ScannerWebService
{
    /// <summary>
    /// Answers the app's SOAP calls from data read once from backoffice.json at construction, which
    /// also deletes any Export folder left from an earlier run. User names and company ids are
    /// matched without regard to case, while the password must match exactly. A master is built as
    /// a new SQLite file under Export: ExportDatabase returns it whole and deletes it.
    /// ExportDatabaseInitialize returns its name, its length and a first chunk of up to 8192 bytes,
    /// and ExportDatabaseChunk returns the slice at a given position, deleting the file once a read
    /// comes back empty. Uploads are written under Received as timestamp_kind_company_store plus an
    /// extension, with invalid file-name characters removed.
    /// </summary>
    public class ScannerParms
    {
        public string CompanyID { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
        public string StoreID { get; set; }
        public bool? IsBackOffice { get; set; }
    }

    [ServiceContract(Name = "ScannerWebServiceSoap", Namespace = Ns)]
    public interface IScannerWebServiceSoap
    {
        const string Ns = "http://tempuri.org/";

        [OperationContract(Action = Ns + "Test")]
        string Test();

        [OperationContract(Action = Ns + "Signon")]
        bool Signon(string username, string password, ScannerParms scannerParameters, out string errormessage, out string userid);

        [OperationContract(Action = Ns + "GetCompanyList")]
        bool GetCompanyList(string userName, string password, out string errormessage, out string companylist);

        [OperationContract(Action = Ns + "GetStoreList")]
        bool GetStoreList(ScannerParms scannerParameters, out string errormessage, out string storelist);

        [OperationContract(Action = Ns + "ExportDatabase")]
        bool ExportDatabase(ScannerParms scannerParameters, out byte[] dataReturned, out string errormessage);

        [OperationContract(Action = Ns + "ExportDatabaseInitialize")]
        bool ExportDatabaseInitialize(ScannerParms scannerParameters, out string fileName, out int fileLength, out byte[] dataReturned, out string errormessage);

        [OperationContract(Action = Ns + "ExportDatabaseChunk")]
        bool ExportDatabaseChunk(ScannerParms scannerParameters, string fileName, int position, out byte[] dataReturned, out string errormessage);

        [OperationContract(Action = Ns + "ImportDatabase")]
        bool ImportDatabase(ScannerParms scannerParameters, byte[] dataImported, out string errormessage);

        [OperationContract(Action = Ns + "ImportTransactions")]
        bool ImportTransactions(ScannerParms scannerParameters, string dataImported, out string errormessage);

        [OperationContract(Action = Ns + "GetItemPkgContentInJsonFormat")]
        string GetItemPkgContentInJsonFormat(Guid CompanyID, out string errorMessage);

        [OperationContract(Action = Ns + "PutSimplePhysicalCountData")]
        bool PutSimplePhysicalCountData(string physicalCountRecords, string storeName, out string errorMessage);
    }

    public class BackOfficeService : IScannerWebServiceSoap
    {
        public const int ChunkSize = 8192;
        private readonly string data;
        private readonly BackOffice backOffice;
        private string Export => Path.Combine(data, "Export");

        public BackOfficeService(string dataFolder)
        {
            data = dataFolder;
            backOffice = JsonConvert.DeserializeObject<BackOffice>(File.ReadAllText(Path.Combine(data, "backoffice.json")));
            if (Directory.Exists(Export))
                Directory.Delete(Export, true);
        }

        private Company Find(string companyId, out string errormessage)
        {
            var company = backOffice.Companies.FirstOrDefault(c => string.Equals(c.CompanyId, companyId, StringComparison.OrdinalIgnoreCase));
            errormessage = company == null ? "Unknown company " + companyId : null;
            return company;
        }

        private User SignedOn(string username, string password, out string errormessage)
        {
            var user = backOffice.Users.FirstOrDefault(u => string.Equals(u.UserName, username, StringComparison.OrdinalIgnoreCase) && u.Password == password);
            errormessage = user == null ? "Invalid user name or password" : null;
            return user;
        }

        private bool Save(string kind, string company, string store, string ext, byte[] bytes)
        {
            string dir = Path.Combine(data, "Received");
            Directory.CreateDirectory(dir);
            string name = string.Join("_", DateTime.Now.ToString("yyyyMMddHHmmssfff"), kind, company, store);
            File.WriteAllBytes(Path.Combine(dir, string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ext), bytes);
            return true;
        }

        public string Test() => "Successful";

        public bool Signon(string username, string password, ScannerParms scannerParameters, out string errormessage, out string userid)
        {
            userid = SignedOn(username, password, out errormessage)?.UserID;
            return userid != null;
        }

        public bool GetCompanyList(string userName, string password, out string errormessage, out string companylist)
        {
            var user = SignedOn(userName, password, out errormessage);
            companylist = user == null ? null : JsonConvert.SerializeObject(backOffice.Companies
                .Where(c => user.Companies.Contains(c.CompanyId)).Select(c => new { c.CompanyId, c.Name }));
            return user != null;
        }

        public bool GetStoreList(ScannerParms scannerParameters, out string errormessage, out string storelist)
        {
            var company = Find(scannerParameters?.CompanyID, out errormessage);
            storelist = company == null ? null : JsonConvert.SerializeObject(company.Stores
                .Select(s => new { s.StoreID, s.Name, CompanyID = company.CompanyId }));
            return company != null;
        }

        /// <summary>Builds the company's Receiving.sqlite under Export/ and returns its path.</summary>
        private string BuildMaster(Company company)
        {
            Directory.CreateDirectory(Export);
            string path = Path.Combine(Export, Guid.NewGuid().ToString("N") + ".sqlite");
            using (var db = new SQLiteConnection(path))
            {
                db.CreateTable<Settings>();
                db.CreateTable<Vendor>();
                db.CreateTable<ItemPkg>();
                db.CreateTable<VendorItem>();
                db.CreateTable<LotteryInstantGame>();
                db.CreateTable<Version>();
                db.CreateTable<Store>();
                db.Insert(company.Settings);
                db.InsertAll(company.Vendors);
                db.InsertAll(company.Items);
                db.InsertAll(company.VendorItems);
                db.InsertAll(company.LotteryGames);
                db.Insert(new Version { VersionNumber = company.Version });
                db.InsertAll(company.Stores.Select(s => new Store { StoreID = s.StoreID, Name = s.Name, CompanyID = company.CompanyId }));
            }
            return path;
        }

        public bool ExportDatabase(ScannerParms scannerParameters, out byte[] dataReturned, out string errormessage)
        {
            var company = Find(scannerParameters?.CompanyID, out errormessage);
            dataReturned = null;
            if (company == null)
                return false;
            string path = BuildMaster(company);
            dataReturned = File.ReadAllBytes(path);
            File.Delete(path);
            return true;
        }

        public bool ExportDatabaseInitialize(ScannerParms scannerParameters, out string fileName, out int fileLength, out byte[] dataReturned, out string errormessage)
        {
            var company = Find(scannerParameters?.CompanyID, out errormessage);
            fileName = null;
            fileLength = 0;
            dataReturned = null;
            if (company == null)
                return false;
            string path = BuildMaster(company);
            fileName = Path.GetFileName(path);
            fileLength = (int)new FileInfo(path).Length;
            return ExportDatabaseChunk(scannerParameters, fileName, 0, out dataReturned, out errormessage);
        }

        public bool ExportDatabaseChunk(ScannerParms scannerParameters, string fileName, int position, out byte[] dataReturned, out string errormessage)
        {
            string path = Path.Combine(Export, Path.GetFileName(fileName ?? ""));
            errormessage = null;
            dataReturned = null;
            if (!File.Exists(path))
            {
                errormessage = "Unknown file " + fileName;
                return false;
            }
            byte[] bytes = File.ReadAllBytes(path);
            int start = Math.Clamp(position, 0, bytes.Length);
            dataReturned = bytes.Skip(start).Take(ChunkSize).ToArray();
            if (dataReturned.Length == 0)
                File.Delete(path);
            return true;
        }

        public bool ImportDatabase(ScannerParms scannerParameters, byte[] dataImported, out string errormessage)
        {
            errormessage = null;
            return Save("Database", scannerParameters?.CompanyID, scannerParameters?.StoreID, ".sqlite", dataImported ?? new byte[0]);
        }

        public bool ImportTransactions(ScannerParms scannerParameters, string dataImported, out string errormessage)
        {
            errormessage = null;
            return Save("Transactions", scannerParameters?.CompanyID, scannerParameters?.StoreID, ".json", System.Text.Encoding.UTF8.GetBytes(dataImported ?? ""));
        }

        public string GetItemPkgContentInJsonFormat(Guid CompanyID, out string errorMessage)
        {
            var company = Find(CompanyID.ToString(), out errorMessage);
            return company == null ? null : JsonConvert.SerializeObject(company.Items
                .Select(p => new { barcode = p.Barcode, modifier = p.Modifier ?? "", name = p.Name }));
        }

        public bool PutSimplePhysicalCountData(string physicalCountRecords, string storeName, out string errorMessage)
        {
            errorMessage = null;
            return Save("SimplePhysicalCount", null, storeName, ".json", System.Text.Encoding.UTF8.GetBytes(physicalCountRecords ?? ""));
        }
    }
}
