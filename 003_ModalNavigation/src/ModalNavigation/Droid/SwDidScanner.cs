using System;
using Xamarin.Forms;
using Android.Widget;
using Android.App;
using Android.OS;
using Android.Device;
using Android.Runtime;
using Android.Content;
using Scanner = Android.Device;
using Android.Device.Scanner.Configuration;
using Application = Android.App.Application;

using Xamarin.Essentials;
using System.Security.Policy;
using System.ServiceModel;
using ModalNavigation;
using Receiving;



namespace ModalNavigation.Droid
{
    [Android.App.ActivityAttribute(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            StartActivity(typeof(Receiving.Droid.MainActivity));
        }
    }



    public static class ScannerClass
    {
        public static ScanManager sm;
        public static TextView Scan_Data;
        public static IntentFilter filter;
        public static DataReceiver myDataReceiver;

        public static Com.Cipherlab.Barcode.ReaderManager m_RM = null;
        public static string sDataStr = "";


        public enum ScannerStateType
        {
            Off,
            VendorListPick,
            Inquiry,
            PhysicalCount,
            LineItemDetail,
            LineItemList,
            SimplePhysicalCount,
            LotteryReceiving

        }
        public static ScannerStateType ScannerState { get; set; }

        public static void SetScannerState(ScannerStateType state)
        {
            ScannerState = state;
            string settingsString = DeviceInfo.Model.ToUpper();
            if (DeviceInfo.Model.ToUpper() == "EA602")
            {
                InitScanner(CurrentBeepType);
            }
            else if (settingsString == "PA726")
            {
                InitPA726(CurrentBeepType);
            }
            else
            {
                InitCypherLab(CurrentBeepType);
            }
        }


        private static int CurrentBeepType;
        public static void UpdateScannerSound(int beepType)
        {
            string settingsString = DeviceInfo.Model.ToUpper();
            if (settingsString == "PA726")
            {
                CurrentBeepType = beepType;
                SendBroadcast("sound", CurrentBeepType == 1, "unitech.scanservice.sound");
            }
            else if (settingsString == "EA602")
            {
                CurrentBeepType = beepType;
                MainSettings.BeepType = CurrentBeepType;
                string error;
                MainSettings.Save(out error);
            }
        }

        private static void SendBroadcast(string Context, bool Value, string Action)
        {
            Bundle extras = new Bundle();
            extras.PutBoolean(Context, Value);

            Intent intent = new Intent().SetAction(Action).PutExtras(extras);

            Forms.Context.SendBroadcast(intent);
        }

        private static void SendBroadcast(string Context, string Value, string Action)
        {
            Bundle extras = new Bundle();
            extras.PutString(Context, Value);

            Intent intent = new Intent().SetAction(Action).PutExtras(extras);

            Forms.Context.SendBroadcast(intent);
        }

        public static void InitPA726(int beepType)
        {

            if (myDataReceiver == null)
            {
                myDataReceiver = new DataReceiver();
            }
            else
            {
                Application.Context.UnregisterReceiver(myDataReceiver);
            }

            filter = new IntentFilter();
            filter.AddAction("unitech.scanservice.data");
            filter.AddAction("unitech.scanservice.datatype");

            Application.Context.RegisterReceiver(myDataReceiver, filter);

            SendBroadcast("enable", true, "unitech.scanservice.init");

            SendBroadcast("scan2key", false, "unitech.scanservice.scan2key_setting");
            SendBroadcast("terminator", "", "unitech.scanservice.terminator");

            bool isbeep = beepType == 1;
            SendBroadcast("sound", isbeep, "unitech.scanservice.sound");

            if (ScannerState == ScannerStateType.Off) StopPA726();
            else ResumePA726();
        }

        public static void InitCypherLab(int beepType)
        {
            try
            {
                m_RM = Com.Cipherlab.Barcode.ReaderManager.InitInstance(Application.Context);
                CurrentBeepType = beepType;
                if (myDataReceiver == null)
                {
                    myDataReceiver = new DataReceiver(m_RM, beepType);

                    filter = new IntentFilter();
                    filter.AddAction("com.cipherlab.barcodebaseapi.SERVICE_CONNECTED");
                    filter.AddAction("com.cipherlab.barcodebaseapi.PASS_DATA_2_APP");

                    Application.Context.RegisterReceiver(myDataReceiver, filter);

                    Com.Cipherlab.Barcode.Decoderparams.NotificationParams notificationParams =
                        new Com.Cipherlab.Barcode.Decoderparams.NotificationParams();

                }
                else
                {
                    try
                    {
                        Application.Context.UnregisterReceiver(myDataReceiver);

                        myDataReceiver = new DataReceiver(m_RM, beepType);

                        filter = new IntentFilter();
                        filter.AddAction("com.cipherlab.barcodebaseapi.SERVICE_CONNECTED");
                        filter.AddAction("com.cipherlab.barcodebaseapi.PASS_DATA_2_APP");

                        Application.Context.RegisterReceiver(myDataReceiver, filter);

                        Com.Cipherlab.Barcode.Decoderparams.NotificationParams notificationParams =
                            new Com.Cipherlab.Barcode.Decoderparams.NotificationParams();
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (ScannerState == ScannerStateType.Off)
                {
                    try
                    {

                        m_RM.SetActive(false);

                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    try
                    {

                        m_RM.SetActive(true);

                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }


        public static void ScannerBeep()
        {
            String settingsString = DeviceInfo.Model.ToUpper();
        }

        public static void InitEA602()
        {
            sm = sm ?? new ScanManager();

            sm.OpenScanner();
            int[] names = { 70000 };
            int[] values = sm.GetParameterInts(names);
            values[0] = 0;
            sm.SetParameterInts(names, values);

            names = new int[] { 8 };
            values = sm.GetParameterInts(names);
            values[0] = Triggering.Values()[2].ToInt();
            sm.SetParameterInts(names, values);

            names = new int[] { 200000 };
            string[] sValues = sm.GetParameterString(names);

            filter = new IntentFilter();
            if (sValues.Length == 1)
            {
                filter.AddAction(sValues[0]);
            }
            else
            {
                filter.AddAction("android.intent.ACTION_DECODE_DATA");
            }

            //enables all barcode types
            sm.EnableAllSymbologies(true);

            if (myDataReceiver == null)
            {
                myDataReceiver = new DataReceiver();
            }
            else
            {
                Application.Context.UnregisterReceiver(myDataReceiver);
            }

            sm.SwitchOutputMode(0);
            var mode = sm.OutputMode;


            try
            {
                Application.Context.RegisterReceiver(myDataReceiver, filter);
            }
            catch (Exception e)
            {
            }

            if (ScannerState == ScannerStateType.Off) StopEA602();
        }

        public static void InitScanner(int beeptype)
        {
            CurrentBeepType = beeptype;
            var settingsstring = DeviceInfo.Model.ToUpper();

            if (settingsstring == "PA726")
            {
                InitPA726(CurrentBeepType);
            }
            else if (settingsstring == "EA602")
            {
                InitEA602();
            }
            else
            {
                InitCypherLab(beeptype);
            }

        }

        private static void StopEA602()
        {
            try
            {
                sm?.StopDecode();

            }
            catch (Exception e)
            {
            }

        }


        private static void StopPA726()
        {
            SendBroadcast("close", false, "unitech.scanservice.start");
        }

        private static void ResumePA726()
        {
            SendBroadcast("close", true, "unitech.scanservice.start");
        }

        private static void StopCypherLab()
        {
            try
            {
                if (m_RM != null)
                {
                    m_RM.SetActive(false);
                }
            }
            catch (Exception ex)
            {
            }

        }

        public static void StopScan()
        {
            if (DeviceInfo.Model.ToUpper() == "PA726") StopPA726();
            else if (DeviceInfo.Model.ToUpper() == "EA602") StopEA602();
            else StopCypherLab();
        }

        private static void ResumeCypherLab()
        {
            try
            {
                if (m_RM != null)
                {
                    m_RM.SetActive(true);
                }
            }
            catch (Exception ex)
            {
            }
        }


        private static void ResumeEA602()
        {
            sm?.StartDecode();
        }


        public static void ResumeScanner()
        {
            if (DeviceInfo.Model.ToUpper() == "PA726") ResumePA726();
            else if (DeviceInfo.Model.ToUpper() == "EA602") ResumeEA602();
            else ResumeCypherLab();
        }

        public static void SleepScanner()
        {
            try
            {
                if (ScannerState != ScannerStateType.Off)
                {
                    StopScan();
                }
            }
            catch (Exception ex)
            {

            }
        }

    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName = "ScannerWebServiceSoap")]
public interface ScannerWebServiceSoap
{
    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/HelloWorld", ReplyAction = "*")]
    System.IAsyncResult BeginHelloWorld(HelloWorldRequest request, System.AsyncCallback callback, object asyncState);

    HelloWorldResponse EndHelloWorld(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/Test", ReplyAction = "*")]
    System.IAsyncResult BeginTest(TestRequest request, System.AsyncCallback callback, object asyncState);

    TestResponse EndTest(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/Signon", ReplyAction = "*")]
    System.IAsyncResult BeginSignon(SignonRequest request, System.AsyncCallback callback, object asyncState);

    SignonResponse EndSignon(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/SignonPin", ReplyAction = "*")]
    System.IAsyncResult BeginSignonPin(SignonPinRequest request, System.AsyncCallback callback, object asyncState);

    SignonPinResponse EndSignonPin(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ProcessMessageS", ReplyAction = "*")]
    System.IAsyncResult BeginProcessMessageS(ProcessMessageSRequest request, System.AsyncCallback callback, object asyncState);

    ProcessMessageSResponse EndProcessMessageS(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ProcessMessage", ReplyAction = "*")]
    System.IAsyncResult BeginProcessMessage(ProcessMessageRequest request, System.AsyncCallback callback, object asyncState);

    ProcessMessageResponse EndProcessMessage(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/GetCompanyList", ReplyAction = "*")]
    System.IAsyncResult BeginGetCompanyList(GetCompanyListRequest request, System.AsyncCallback callback, object asyncState);

    GetCompanyListResponse EndGetCompanyList(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/GetStoreList", ReplyAction = "*")]
    System.IAsyncResult BeginGetStoreList(GetStoreListRequest request, System.AsyncCallback callback, object asyncState);

    GetStoreListResponse EndGetStoreList(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ExportDatabase", ReplyAction = "*")]
    System.IAsyncResult BeginExportDatabase(ExportDatabaseRequest request, System.AsyncCallback callback, object asyncState);

    ExportDatabaseResponse EndExportDatabase(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ExportDatabaseInitialize", ReplyAction = "*")]
    System.IAsyncResult BeginExportDatabaseInitialize(ExportDatabaseInitializeRequest request, System.AsyncCallback callback, object asyncState);

    ExportDatabaseInitializeResponse EndExportDatabaseInitialize(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ExportDatabaseChunk", ReplyAction = "*")]
    System.IAsyncResult BeginExportDatabaseChunk(ExportDatabaseChunkRequest request, System.AsyncCallback callback, object asyncState);

    ExportDatabaseChunkResponse EndExportDatabaseChunk(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ImportDatabase", ReplyAction = "*")]
    System.IAsyncResult BeginImportDatabase(ImportDatabaseRequest request, System.AsyncCallback callback, object asyncState);

    ImportDatabaseResponse EndImportDatabase(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/ImportTransactions", ReplyAction = "*")]
    System.IAsyncResult BeginImportTransactions(ImportTransactionsRequest request, System.AsyncCallback callback, object asyncState);

    ImportTransactionsResponse EndImportTransactions(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/GetItemPkgContentInJsonFormat", ReplyAction = "*")]
    System.IAsyncResult BeginGetItemPkgContentInJsonFormat(GetItemPkgContentInJsonFormatRequest request, System.AsyncCallback callback, object asyncState);

    GetItemPkgContentInJsonFormatResponse EndGetItemPkgContentInJsonFormat(System.IAsyncResult result);

    [OperationContractAttribute(AsyncPattern = true, Action = "http://tempuri.org/PutSimplePhysicalCountData", ReplyAction = "*")]
    System.IAsyncResult BeginPutSimplePhysicalCountData(PutSimplePhysicalCountDataRequest request, System.AsyncCallback callback, object asyncState);

    PutSimplePhysicalCountDataResponse EndPutSimplePhysicalCountData(System.IAsyncResult result);
}
