/*
 * Web-portal operations for the platform to implement. Settings operations take a SettingsDetails
 * caller, and pricebook or refresh operations take a ProgressBar popup. The void methods give
 * their results back through those callers, since nothing is returned. The upload and export
 * methods instead return Task<bool>. Most calls take a URL and a company and store id, along with
 * a back-office flag.
 */
using System;
using System.Threading.Tasks;
using Receiving.Pages;

namespace Receiving
{
    public interface IWebPortal
    {
        void Test(string url, SettingsDetails caller);
        void SignonAndGetCompanies(SettingsDetails caller, string url);
        void GetCompanies(SettingsDetails caller, string url);
        void StartRefresh(Popups.ProgressBar caller, string url, string companyID, bool isBackOffice, string storeID);
        /// <summary>
        /// ContinueRefresh takes the same arguments as StartRefresh plus a file name, a position
        /// and a FileXferParm.
        /// </summary>
        void ContinueRefresh(Popups.ProgressBar caller, string url, string companyID, bool isBackOffice, string storeID, string fileName,
            int position, ModalNavigation.Droid.FileXferParm parm);
        void GetStoresForCompany(SettingsDetails caller, bool isBackOffice, Company myCompany, string url);
        void RefreshPricebook(Popups.ProgressBar caller, string url, string companyID, bool isBackOffice, string storeID);
        Task<bool> SendDatabaseToWebService(MenuPage caller, string url, string initialError, byte[] clientDatabaseContents,
            bool isBackOffice, string companyId, string storeId);
        Task<bool> SendTransactionsToWebService(UploadForm caller, string url, string transactionContents, bool isBackOffice,
            string companyId, string storeId);
        Task<bool> GetItemPkgContentInJsonFormat(MenuPage caller, string url, Guid CompanyID);
        Task<bool> PutSimplePhysicalCountData(MenuPage caller, string url, string physicalCountRecords, string StoreName);
    }
}
