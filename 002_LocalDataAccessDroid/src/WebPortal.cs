using Android.App;
using Android.Widget;
using LocalModels;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Xamarin.Forms;


namespace LocalDataAccess.Droid
{
    public class WebPortal
    {
        private readonly string _webUrl;
        private ScannerCollectionWCFClient myWebservice;
        private EditClientStore caller;

        public async void Test(EditClientStore _caller)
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

        public void ImportMaster(string clientNumber, EditClientStore _caller)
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
            try
            {
                if (exportDatabaseEventArgs.Error != null)
                {
                    string errorMessage1 = exportDatabaseEventArgs.Error.Message;
                }
                else if (exportDatabaseEventArgs.Cancelled)
                {
                }
                else
                {
                    usedSuccessful = !exportDatabaseEventArgs.errorFound;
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


                    }


                    string errorMessage = null;
                    if (!DAL.OverwriteDB(tempPath, ref errorMessage, "Scanner.sqlite"))
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Toast.MakeText(Android.App.Application.Context, "Unable to overwrite existing db " + errorMessage, ToastLength.Long).Show();
                        });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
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
                        Toast.MakeText(Android.App.Application.Context, "Error importing master " + exportDatabaseEventArgs.errorMessage, ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
            catch (Exception e)
            {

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


        public bool ExportClient(byte[] clientDatabaseContents, EditClientStore _caller, string clientNumber, string deviceID, out string ErrorMessage)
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

        public void ValidateClientNumber(string clientNumber, string deviceID, EditClientStore _caller)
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

        public void ImportClient(string clientNumber, EditClientStore _caller)
        {
            caller = _caller;
            string ErrorMessage;
            bool tSetup = SetupWebSite(out ErrorMessage);
            myWebservice.ExportClientDatabaseAsync(clientNumber, caller);

        }

        private void ImportClientCompleted(Object sender, ExportClientDatabaseCompletedEventArgs exportClientDatabaseEventArgs)
        {
            bool usedSuccessful = false;
            try
            {
                if (exportClientDatabaseEventArgs.Error != null)
                {
                    string errorMessage1 = exportClientDatabaseEventArgs.Error.Message;
                }
                else if (exportClientDatabaseEventArgs.Cancelled)
                {
                }
                else
                {
                    usedSuccessful = !exportClientDatabaseEventArgs.errorFound;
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

                    }


                    string errorMessage = null;
                    if (!DAL.OverwriteDB(tempPath, ref errorMessage, "ScannerClient.sqlite"))
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Toast.MakeText(Android.App.Application.Context, "Unable to overwrite existing client db " + errorMessage, ToastLength.Long).Show();
                        });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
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
                        Toast.MakeText(Android.App.Application.Context, "Error importing client " + exportClientDatabaseEventArgs.errorMessage, ToastLength.Long).Show();
                    });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
            catch (Exception e)
            {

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
                BasicHttpBinding newBinding = new BasicHttpBinding() { Name = "basicHttpBinding", MaxBufferSize = 2147483647, MaxReceivedMessageSize = 2147483647 };

                TimeSpan timeout = new TimeSpan(0, 10, 0);
                newBinding.CloseTimeout = timeout;
                newBinding.OpenTimeout = timeout;
                newBinding.ReceiveTimeout = timeout;
                newBinding.SendTimeout = timeout;
                EndpointAddress newAddress = new EndpointAddress(new Uri(_webUrl));
                newBinding.MaxBufferSize = 2147483647;
                newBinding.MaxReceivedMessageSize = 2147483647;

                myWebservice = new ScannerCollectionWCFClient(newBinding, newAddress);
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

        public EditClientStore Caller { get => caller; set => caller = value; }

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
