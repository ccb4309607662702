using Android.App;
using Android.Content;
using Android.Widget;
using ModalNavigation.Droid;
using Newtonsoft.Json;
using Receiving;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Xamarin.Forms;

[assembly: Dependency(typeof(LocalDataAccess.Droid.WebPortal))]
namespace LocalDataAccess.Droid
{
    using ScannerCollectionWCF;

    /// <summary>
    /// The back office's web services: the ScannerWebServiceSoap calls behind IWebPortal, and the
    /// older ScannerCollectionWCF calls.
    /// </summary>
    public class WebPortal : IWebPortal
    {
        private readonly string _webUrl;
        private ScannerCollectionWCFClient myWebservice;
        private SettingsDetails caller;

        public async void Test(SettingsDetails _caller)
        {
            Caller = _caller;
            string ErrorMessage;
            bool tSetup = SetupWebSite(out ErrorMessage);
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                myWebservice.TestAsync();
            }
            else
            {
                Toast.MakeText(Android.App.Application.Context, "Error connecting to web service " + ErrorMessage, ToastLength.Long).Show();
                Caller.TurnOffProgressBar();
            }
        }

        private void TestCompleted(Object sender, TestCompletedEventArgs testCompletedEventArgs)
        {
            string errorMessage = null;
            try
            {
                if (testCompletedEventArgs.Error != null)
                {
                    errorMessage = testCompletedEventArgs.Error.Message;
                }
                else if (testCompletedEventArgs.Cancelled)
                {
                    errorMessage = "Request was cancelled.";
                }
                else
                {
                    errorMessage = testCompletedEventArgs.Result;
                }

                if (errorMessage == "Successful")
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, "Successful test ", ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
                else
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, "Unsuccessful test " + testCompletedEventArgs.Error?.InnerException, ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
            catch (Exception eX)
            {
                throw;
            }
            finally
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Caller.TurnOffProgressBar();

                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
        }

        public void ImportMaster(string clientNumber, SettingsDetails _caller)
        {
            caller = _caller;
            string ErrorMessage;
            bool tSetup = SetupWebSite(out ErrorMessage);
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                ExportDatabaseRequest xReq = new ExportDatabaseRequest();
                myWebservice.ExportDatabaseAsync(xReq);

            }
            else
            {
                Toast.MakeText(Android.App.Application.Context, "Error connecting to web service " + ErrorMessage, ToastLength.Long).Show();
                Caller.TurnOffProgressBar();
            }
        }

        private void ImportMasterCompleted(Object sender, ExportDatabaseCompletedEventArgs exportDatabaseEventArgs)
        {
            bool usedSuccessful = false;
            string errorMessage1 = null;
            try
            {
                if (exportDatabaseEventArgs.Error != null)
                {
                    errorMessage1 = exportDatabaseEventArgs.Error.Message;
                }
                else if (exportDatabaseEventArgs.Cancelled)
                {
                }
                else
                {
                    usedSuccessful = !exportDatabaseEventArgs.errorFound;
                    errorMessage1 = exportDatabaseEventArgs.errorMessage;
                }

                if (usedSuccessful)
                {
                    string tempPath = System.IO.Path.GetTempFileName();
                    try
                    {
                        System.IO.File.WriteAllBytes(tempPath, exportDatabaseEventArgs.contents);
                    }
                    catch (Exception exT)
                    {
                        Toast.MakeText(Android.App.Application.Context, "Unable to write out temp file " + exT.Message, ToastLength.Long).Show();
                        System.IO.File.Delete(tempPath);
                        return;


                    }


                    string errorMessage = null;
                    if (!DAL.OverwriteDB(tempPath, out errorMessage, "Scanner.sqlite"))
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Toast.MakeText(Android.App.Application.Context, "Unable to overwrite existing db " + errorMessage, ToastLength.Long).Show();
                        });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        System.IO.File.Delete(tempPath);
                    }
                    else
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        try
                        {
                            System.IO.File.Delete(tempPath);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Toast.MakeText(Android.App.Application.Context, "Successful download ", ToastLength.Long).Show();
                            });
                        }
                        catch (Exception exD)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Toast.MakeText(Android.App.Application.Context, "Error deleting temp file (successful download) " + exD.Message, ToastLength.Long).Show();
                            });
                        }
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    }
                }
                else
                {
#pragma warning disable CS4014
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, "Error importing master " + errorMessage1, ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
            catch (Exception e)
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(Android.App.Application.Context, "Error importing master " + e.Message, ToastLength.Long).Show();
                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
            finally
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed// Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Caller.TurnOffProgressBar();

                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
        }


        public bool ExportClient(byte[] clientDatabaseContents, SettingsDetails _caller, string clientNumber, string deviceID, out string ErrorMessage)
        {
            Caller = _caller;
            string tErrorMessage;
            bool tSetup = SetupWebSite(out tErrorMessage);
            if (string.IsNullOrEmpty(tErrorMessage))
            {
                try
                {
                    myWebservice.ImportDatabaseAsync(clientDatabaseContents, clientNumber, deviceID);
                    ErrorMessage = "";
                    return true;
                }
                catch (Exception eX1)
                {
                    ErrorMessage = eX1.Message;
                    Toast.MakeText(Android.App.Application.Context, "Error connecting to web service " + eX1.Message, ToastLength.Long).Show();
                    Caller.TurnOffProgressBar();
                    return false;
                }
            }
            else
            {
                ErrorMessage = tErrorMessage;
                Toast.MakeText(Android.App.Application.Context, "Error connecting to web service " + tErrorMessage, ToastLength.Long).Show();
                Caller.TurnOffProgressBar();
                return false;
            }
        }

        private void ExportClientCompleted(Object sender, ImportDatabaseCompletedEventArgs importDatabaseEventArgs)
        {
            bool usedSuccessful = false;
            try
            {
                if (importDatabaseEventArgs.Error != null)
                {
                    string errorMessage1 = importDatabaseEventArgs.Error.Message;
                }
                else if (importDatabaseEventArgs.Cancelled)
                {
                }
                else
                {
                    usedSuccessful = importDatabaseEventArgs.Result;
                }
                if (usedSuccessful)
                {
#pragma warning disable CS4014 
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, "Successful transfer occurred ", ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 
                }
                else
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (importDatabaseEventArgs.Error != null)
                        {
                            if (importDatabaseEventArgs.Error.InnerException != null)
                            {
                                Toast.MakeText(Android.App.Application.Context, "Unsuccessful client export " + importDatabaseEventArgs.Error.InnerException, ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(Android.App.Application.Context, "Unsuccessful client export " + importDatabaseEventArgs.Error, ToastLength.Long).Show();
                            }
                        }
                        else
                        {
                            Toast.MakeText(Android.App.Application.Context, "Unsuccessful client export ", ToastLength.Long).Show();
                        }
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Caller.TurnOffProgressBar();

                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
        }

        public void ValidateClientNumber(string clientNumber, string deviceID, SettingsDetails _caller)
        {
            caller = _caller;
            string ErrorMessage;
            bool tSetup = SetupWebSite(out ErrorMessage);
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                myWebservice.ValidClientNumberAsync(clientNumber, deviceID);
            }
            else
            {
                Toast.MakeText(Android.App.Application.Context, "Error connecting to web service " + ErrorMessage, ToastLength.Long).Show();
                Caller.TurnOffProgressBar();
            }
        }

        public void LocalValidClientNumberCompleted(Object sender, ValidClientNumberCompletedEventArgs vCNCArg)
        {

            bool usedSuccessful = false;
            try
            {
                if (vCNCArg.Error != null)
                {
                    string errorMessage1 = vCNCArg.Error.Message;
                }
                else if (vCNCArg.Cancelled)
                {
                }
                else
                {
                    usedSuccessful = vCNCArg.Result;
                }
                if (usedSuccessful)
                {
#pragma warning disable CS4014 
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, "Valid Client Number", ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 
                }
                else
                {
#pragma warning disable CS4014 
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (vCNCArg.Error != null)
                        {
                            if (vCNCArg.Error.InnerException != null)
                            {
                                Toast.MakeText(Android.App.Application.Context, "Unsuccessful Client Number Check " + vCNCArg.Error.InnerException, ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(Android.App.Application.Context, "Unsuccessful Client Number Check " + vCNCArg.Error, ToastLength.Long).Show();
                            }
                        }
                        else
                        {
                            Toast.MakeText(Android.App.Application.Context, "Invalid Client Number ", ToastLength.Long).Show();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Caller.TurnOffProgressBar();
                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
        }

        public void ImportClient(string clientNumber, SettingsDetails _caller)
        {
            caller = _caller;
            string ErrorMessage;
            bool tSetup = SetupWebSite(out ErrorMessage);
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                myWebservice.ExportClientDatabaseAsync(clientNumber, caller);
            }
            else
            {
                Toast.MakeText(Android.App.Application.Context, "Error connecting to web service " + ErrorMessage, ToastLength.Long).Show();
                Caller.TurnOffProgressBar();
            }

        }

        private void ImportClientCompleted(Object sender, ExportClientDatabaseCompletedEventArgs exportClientDatabaseEventArgs)
        {
            bool usedSuccessful = false;
            string errorMessage1 = null;
            try
            {
                if (exportClientDatabaseEventArgs.Error != null)
                {
                    errorMessage1 = exportClientDatabaseEventArgs.Error.Message;
                }
                else if (exportClientDatabaseEventArgs.Cancelled)
                {
                }
                else
                {
                    usedSuccessful = !exportClientDatabaseEventArgs.errorFound;
                    errorMessage1 = exportClientDatabaseEventArgs.errorMessage;
                }

                if (usedSuccessful)
                {
                    string tempPath = System.IO.Path.GetTempFileName();
                    try
                    {
                        System.IO.File.WriteAllBytes(tempPath, exportClientDatabaseEventArgs.dataReturned);
                    }
                    catch (Exception exT)
                    {
                        Toast.MakeText(Android.App.Application.Context, "Unable to write out temp file " + exT.Message, ToastLength.Long).Show();
                        System.IO.File.Delete(tempPath);
                        return;

                    }


                    string errorMessage = null;
                    if (!DAL.OverwriteDB(tempPath, out errorMessage, "ScannerClient.sqlite"))
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Toast.MakeText(Android.App.Application.Context, "Unable to overwrite existing client db " + errorMessage, ToastLength.Long).Show();
                        });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        System.IO.File.Delete(tempPath);
                    }
                    else
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        try
                        {
                            System.IO.File.Delete(tempPath);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Toast.MakeText(Android.App.Application.Context, "Successful client download ", ToastLength.Long).Show();
                            });
                        }
                        catch (Exception exD)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Toast.MakeText(Android.App.Application.Context, "Error deleting temp file (successful download) " + exD.Message, ToastLength.Long).Show();
                            });
                        }
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    }
                }
                else
                {
#pragma warning disable CS4014
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(Android.App.Application.Context, "Error importing client " + errorMessage1, ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
            catch (Exception e)
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(Android.App.Application.Context, "Error importing client " + e.Message, ToastLength.Long).Show();
                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
            finally
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed// Because this call is not awaited, execution of the current method continues before the call is completed
                Device.BeginInvokeOnMainThread(() =>
                {
                    Caller.TurnOffProgressBar();

                });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            }
        }

        public WebPortal()
        {
        }

        public WebPortal(string url)
        {
            _webUrl = url;
            string tError;
            SetupWebSite(out tError);
        }

        private bool SetupWebSite(out string error)
        {
            try
            {
                EndpointAddress newAddress = new EndpointAddress(new Uri(_webUrl));

                myWebservice = new ScannerCollectionWCFClient(NewBinding(), newAddress);
                myWebservice.TestCompleted += new EventHandler<TestCompletedEventArgs>(TestCompleted);
                myWebservice.ImportDatabaseCompleted += new EventHandler<ImportDatabaseCompletedEventArgs>(ExportClientCompleted);
                myWebservice.ExportDatabaseCompleted += new EventHandler<ExportDatabaseCompletedEventArgs>(ImportMasterCompleted);
                myWebservice.ExportClientDatabaseCompleted += new EventHandler<ExportClientDatabaseCompletedEventArgs>(ImportClientCompleted);
                myWebservice.ValidClientNumberCompleted += new EventHandler<ValidClientNumberCompletedEventArgs>(LocalValidClientNumberCompleted);

                error = "";
                return true;
            }
            catch (Exception eX)
            {
                error = eX.Message;
                return false;
            }
        }

        public SettingsDetails Caller { get => caller; set => caller = value; }

        private static BasicHttpBinding NewBinding()
        {
            BasicHttpBinding newBinding = new BasicHttpBinding() { Name = "basicHttpBinding", MaxBufferSize = 2147483647, MaxReceivedMessageSize = 2147483647 };

            TimeSpan timeout = new TimeSpan(0, 10, 0);
            newBinding.CloseTimeout = timeout;
            newBinding.OpenTimeout = timeout;
            newBinding.ReceiveTimeout = timeout;
            newBinding.SendTimeout = timeout;
            return newBinding;
        }

        /// <summary>
        /// Shows a toast from any thread; the task ends once it is shown.
        /// </summary>
        public static Task SafeToast(Context context, string text, ToastLength length)
        {
            var shown = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(context, text, length).Show();
                shown.SetResult(true);
            });
            return shown.Task;
        }

        private static Task ShowToast(string text)
        {
            return SafeToast(Android.App.Application.Context, text, ToastLength.Long);
        }

        /// <summary>
        /// Runs one call of the ScannerWebServiceSoap client and waits for its completed event; a
        /// failed call throws its error.
        /// </summary>
        private static async Task<T> Call<T>(string url, Action<ScannerWebServiceSoapClient, EventHandler<T>> subscribe, Action<ScannerWebServiceSoapClient> start)
            where T : AsyncCompletedEventArgs
        {
            var completed = new TaskCompletionSource<T>();
            var client = new ScannerWebServiceSoapClient(NewBinding(), new EndpointAddress(new Uri(url)));
            subscribe(client, (s, e) => completed.SetResult(e));
            start(client);
            T result = await completed.Task;
            if (result.Error != null)
            {
                ExceptionDispatchInfo.Capture(result.Error).Throw();
            }
            return result;
        }

        private static tempuri.org.ScannerParms Parms(string companyID, bool isBackOffice, string storeID)
        {
            return new tempuri.org.ScannerParms { CompanyID = companyID, IsBackOffice = isBackOffice, StoreID = storeID };
        }

        public async void Test(string url, SettingsDetails caller)
        {
            try
            {
                var e = await Call<global::TestCompletedEventArgs>(url, (c, h) => c.TestCompleted += h, c => c.TestAsync());
                await ShowToast(e.Result == "Successful" ? "Successful test" : "Unsuccessful test " + e.Result);
            }
            catch (Exception ex)
            {
                await ShowToast("Unsuccessful test " + ex.Message);
            }
            caller.TurnOffProgressBar();
        }

        public async void SignonAndGetCompanies(SettingsDetails caller, string url)
        {
            try
            {
                var parms = new tempuri.org.ScannerParms { Username = caller.UserName, Password = caller.Password };
                var e = await Call<SignonCompletedEventArgs>(url, (c, h) => c.SignonCompleted += h, c => c.SignonAsync(caller.UserName, caller.Password, parms));
                if (e.Result)
                {
                    GetCompanies(caller, url);
                    return;
                }
                await ShowToast("Sign on failed " + e.errormessage);
            }
            catch (Exception ex)
            {
                await ShowToast("Error connecting to web service " + ex.Message);
            }
            caller.TurnOffProgressBar();
        }

        /// <summary>
        /// The user's companies replace the stored ones, then the caller shows them.
        /// </summary>
        public async void GetCompanies(SettingsDetails caller, string url)
        {
            try
            {
                var e = await Call<GetCompanyListCompletedEventArgs>(url, (c, h) => c.GetCompanyListCompleted += h, c => c.GetCompanyListAsync(caller.UserName, caller.Password));
                if (e.Result)
                {
                    await DALLocal.ClearCompanies();
                    foreach (var company in JsonConvert.DeserializeObject<List<Company>>(e.companylist))
                    {
                        await DALLocal.InsertCompany(company);
                    }
                    caller.LoadCompanies();
                    return;
                }
                await ShowToast("Unable to get companies " + e.errormessage);
            }
            catch (Exception ex)
            {
                await ShowToast("Error connecting to web service " + ex.Message);
            }
            caller.TurnOffProgressBar();
        }

        /// <summary>
        /// The company's stores replace the stored ones, then the caller shows them.
        /// </summary>
        public async void GetStoresForCompany(SettingsDetails caller, bool isBackOffice, Company myCompany, string url)
        {
            try
            {
                var e = await Call<GetStoreListCompletedEventArgs>(url, (c, h) => c.GetStoreListCompleted += h, c => c.GetStoreListAsync(Parms(myCompany.CompanyId, isBackOffice, null)));
                if (e.Result)
                {
                    await DALLocal.ClearStores();
                    foreach (var store in JsonConvert.DeserializeObject<List<Store>>(e.storelist))
                    {
                        await DALLocal.InsertStore(store);
                    }
                }
                else
                {
                    await ShowToast("Unable to get stores " + e.errormessage);
                }
            }
            catch (Exception ex)
            {
                await ShowToast("Error connecting to web service " + ex.Message);
            }
            caller.LoadStores();
        }

        /// <summary>
        /// The master comes in chunks: the first with the server's file name and length, the
        /// rest through ContinueRefresh, each appended to a local file.
        /// </summary>
        public async void StartRefresh(Receiving.Popups.ProgressBar caller, string url, string companyID, bool isBackOffice, string storeID)
        {
            try
            {
                var e = await Call<ExportDatabaseInitializeCompletedEventArgs>(url, (c, h) => c.ExportDatabaseInitializeCompleted += h,
                    c => c.ExportDatabaseInitializeAsync(Parms(companyID, isBackOffice, storeID)));
                if (!e.Result)
                {
                    RefreshFailed(caller, e.errormessage);
                    return;
                }
                IFileIO fileIO = DependencyService.Get<IFileIO>();
                var parm = new FileXferParm { LocalFileName = fileIO.GetPath(MasterDAL.MasterName), FileLength = e.fileLength };
                fileIO.DeleteFile(parm.LocalFileName);
                fileIO.WriteData(parm.LocalFileName, e.dataReturned);
                ContinueRefresh(caller, url, companyID, isBackOffice, storeID, e.fileName, e.dataReturned.Length, parm);
            }
            catch (Exception ex)
            {
                RefreshFailed(caller, ex.Message);
            }
        }

        public async void ContinueRefresh(Receiving.Popups.ProgressBar caller, string url, string companyID, bool isBackOffice, string storeID, string fileName,
            int position, FileXferParm parm)
        {
            caller.UpdateProgress(position, parm.FileLength);
            if (position >= parm.FileLength)
            {
                FinishRefresh(caller, parm.LocalFileName);
                return;
            }
            try
            {
                var e = await Call<ExportDatabaseChunkCompletedEventArgs>(url, (c, h) => c.ExportDatabaseChunkCompleted += h,
                    c => c.ExportDatabaseChunkAsync(Parms(companyID, isBackOffice, storeID), fileName, position));
                if (!e.Result || e.dataReturned == null || e.dataReturned.Length == 0)
                {
                    RefreshFailed(caller, e.errormessage);
                    return;
                }
                DependencyService.Get<IFileIO>().WriteData(parm.LocalFileName, e.dataReturned);
                ContinueRefresh(caller, url, companyID, isBackOffice, storeID, fileName, position + e.dataReturned.Length, parm);
            }
            catch (Exception ex)
            {
                RefreshFailed(caller, ex.Message);
            }
        }

        /// <summary>
        /// The same master in one piece.
        /// </summary>
        public async void RefreshPricebook(Receiving.Popups.ProgressBar caller, string url, string companyID, bool isBackOffice, string storeID)
        {
            try
            {
                var e = await Call<global::ExportDatabaseCompletedEventArgs>(url, (c, h) => c.ExportDatabaseCompleted += h,
                    c => c.ExportDatabaseAsync(Parms(companyID, isBackOffice, storeID)));
                if (!e.Result)
                {
                    RefreshFailed(caller, e.errormessage);
                    return;
                }
                string localFileName = DependencyService.Get<IFileIO>().GetPath(MasterDAL.MasterName);
                DependencyService.Get<IFileIO>().DeleteFile(localFileName);
                DependencyService.Get<IFileIO>().WriteData(localFileName, e.dataReturned);
                FinishRefresh(caller, localFileName);
            }
            catch (Exception ex)
            {
                RefreshFailed(caller, ex.Message);
            }
        }

        private static void FinishRefresh(Receiving.Popups.ProgressBar caller, string localFileName)
        {
            string errorMessage;
            if (MasterDAL.OverwriteDB(localFileName, out errorMessage, MasterDAL.MasterName))
            {
                caller.ChangeTextToOK();
            }
            else
            {
                RefreshFailed(caller, errorMessage);
            }
        }

        private static void RefreshFailed(Receiving.Popups.ProgressBar caller, string errorMessage)
        {
            caller.HideProgress();
            caller.SetStatus("Download Failed " + errorMessage);
        }

        /// <summary>
        /// The caller deletes the sent invoices when the back office took them.
        /// </summary>
        public async Task<bool> SendTransactionsToWebService(UploadForm caller, string url, string transactionContents, bool isBackOffice,
            string companyId, string storeId)
        {
            string errorMessage;
            try
            {
                var e = await Call<ImportTransactionsCompletedEventArgs>(url, (c, h) => c.ImportTransactionsCompleted += h,
                    c => c.ImportTransactionsAsync(Parms(companyId, isBackOffice, storeId), transactionContents));
                if (e.Result)
                {
                    caller.DeleteInvoicesAfterUpload();
                    return true;
                }
                errorMessage = e.errormessage;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            await ShowToast("Upload failed " + errorMessage);
            caller.AfterUpload();
            return false;
        }

        public async Task<bool> SendDatabaseToWebService(Receiving.Pages.MenuPage caller, string url, string initialError, byte[] clientDatabaseContents,
            bool isBackOffice, string companyId, string storeId)
        {
            string errorMessage = initialError;
            try
            {
                if (clientDatabaseContents != null)
                {
                    var e = await Call<global::ImportDatabaseCompletedEventArgs>(url, (c, h) => c.ImportDatabaseCompleted += h,
                        c => c.ImportDatabaseAsync(Parms(companyId, isBackOffice, storeId), clientDatabaseContents));
                    if (e.Result)
                    {
                        return true;
                    }
                    errorMessage = e.errormessage;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            await ShowToast("Unable to send the database " + errorMessage);
            return false;
        }

        /// <summary>
        /// The company's items replace those the simple count looks codes up in.
        /// </summary>
        public async Task<bool> GetItemPkgContentInJsonFormat(Receiving.Pages.MenuPage caller, string url, Guid CompanyID)
        {
            string errorMessage;
            try
            {
                var e = await Call<GetItemPkgContentInJsonFormatCompletedEventArgs>(url, (c, h) => c.GetItemPkgContentInJsonFormatCompleted += h,
                    c => c.GetItemPkgContentInJsonFormatAsync(CompanyID));
                if (string.IsNullOrEmpty(e.errorMessage))
                {
                    await MasterDAL.ClearSimpleItemPkgTable();
                    return await MasterDAL.PopulateItemPkgs(JsonConvert.DeserializeObject<List<SimpleItemPkg>>(e.Result));
                }
                errorMessage = e.errorMessage;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            await ShowToast("Unable to get items " + errorMessage);
            return false;
        }

        public async Task<bool> PutSimplePhysicalCountData(Receiving.Pages.MenuPage caller, string url, string physicalCountRecords, string StoreName)
        {
            string errorMessage;
            try
            {
                var e = await Call<PutSimplePhysicalCountDataCompletedEventArgs>(url, (c, h) => c.PutSimplePhysicalCountDataCompleted += h,
                    c => c.PutSimplePhysicalCountDataAsync(physicalCountRecords, StoreName));
                if (e.Result)
                {
                    return true;
                }
                errorMessage = e.errorMessage;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            await ShowToast("Unable to send the counts " + errorMessage);
            return false;
        }

        public class ImportDatabaseResponse
        {

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
            public bool ImportDatabaseResult;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
            public string errorMessage;

            public ImportDatabaseResponse()
            {
            }

            public ImportDatabaseResponse(bool ImportDatabaseResult, string errorMessage)
            {
                this.ImportDatabaseResult = ImportDatabaseResult;
                this.errorMessage = errorMessage;
            }
        }

        public class ImportDatabaseRequest
        {

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
            public byte[] clientDatabaseContents;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
            public string clientNumber;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
            public string storeNumber;

            public ImportDatabaseRequest()
            {
            }
            public ImportDatabaseRequest(byte[] clientDatabaseContents, string clientNumber, string storeNumber)
            {
                this.clientDatabaseContents = clientDatabaseContents;
                this.clientNumber = clientNumber;
                this.storeNumber = storeNumber;
            }
        }

        public class ExportDatabaseRequest
        {

            public ExportDatabaseRequest()
            {
            }
        }

        [DebuggerStepThroughAttribute()]
        [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
        [MessageContractAttribute(WrapperName = "ExportDatabaseResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
        public class ExportDatabaseResponse
        {

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
            public byte[] ExportDatabaseResult;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
            public byte[] contents;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
            public string errorMessage;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 3)]
            public bool errorFound;

            public ExportDatabaseResponse()
            {
            }

            public ExportDatabaseResponse(byte[] ExportDatabaseResult, byte[] contents, string errorMessage, bool errorFound)
            {
                this.ExportDatabaseResult = ExportDatabaseResult;
                this.contents = contents;
                this.errorMessage = errorMessage;
                this.errorFound = errorFound;
            }
        }

        public class ExportClientDatabaseRequest
        {

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
            public string clientNumber;

            public ExportClientDatabaseRequest()
            {
            }

            public ExportClientDatabaseRequest(string clientNumber)
            {
                this.clientNumber = clientNumber;
            }
        }

        public class ExportClientDatabaseResponse
        {

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
            public bool ExportClientDatabaseResult;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
            public byte[] dataReturned;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
            public string errorMessage;

            [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 3)]
            public bool errorFound;

            public ExportClientDatabaseResponse()
            {
            }

            public ExportClientDatabaseResponse(bool ExportClientDatabaseResult, byte[] dataReturned, string errorMessage, bool errorFound)
            {
                this.ExportClientDatabaseResult = ExportClientDatabaseResult;
                this.dataReturned = dataReturned;
                this.errorMessage = errorMessage;
                this.errorFound = errorFound;
            }
        }
    }
}

[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName = "IScannerCollectionWCF")]
public interface IScannerCollectionWCF
{

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/IScannerCollectionWCF/ExportDatabase", ReplyAction = "http://tempuri.org/IScannerCollectionWCF/ExportDatabaseResponse")]
    System.IAsyncResult BeginExportDatabase(System.AsyncCallback callback, object asyncState);

    byte[] EndExportDatabase(out byte[] contents, out string errorMessage, out bool errorFound, System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/IScannerCollectionWCF/ExportClientDatabase", ReplyAction = "http://tempuri.org/IScannerCollectionWCF/ExportClientDatabaseResponse")]
    System.IAsyncResult BeginExportClientDatabase(string clientNumber, System.AsyncCallback callback, object asyncState);

    bool EndExportClientDatabase(out byte[] dataReturned, out string errorMessage, out bool errorFound, System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/IScannerCollectionWCF/ImportDatabase", ReplyAction = "http://tempuri.org/IScannerCollectionWCF/ImportDatabaseResponse")]
    System.IAsyncResult BeginImportDatabase(byte[] clientDatabaseContents, string clientNumber, string storeNumber, System.AsyncCallback callback, object asyncState);

    bool EndImportDatabase(out string errorMessage, System.IAsyncResult result);


    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/IScannerCollectionWCF/Test", ReplyAction = "http://tempuri.org/IScannerCollectionWCF/TestResponse")]
    System.IAsyncResult BeginTest(System.AsyncCallback callback, object asyncState);

    string EndTest(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/IScannerCollectionWCF/ValidClientNumber", ReplyAction = "http://tempuri.org/IScannerCollectionWCF/ValidClientNumberResponse")]
    System.IAsyncResult BeginValidClientNumber(string clientNumber, string deviceID, System.AsyncCallback callback, object asyncState);

    bool EndValidClientNumber(System.IAsyncResult result);
}
