/*
 * Receives barcode-scanner broadcasts on three kinds of Android handheld and forwards each scan,
 * tagged with its symbology name, to whichever page is listening. OnReceive picks a parser by
 * device model: PA726 and EA602 have their own intent formats, and every other model is treated as
 * a CipherLab reader. Each parser turns the vendor's barcode type into a shared name and calls
 * CallAppropriateScannerHandler. That method sends the text through MessagingCenter under a
 * message name chosen by ScannerClass.ScannerState. For CipherLab, the service-connected broadcast
 * also pushes beep, output and symbology settings to the reader through the static ReaderManager
 * and beep type stored by the constructor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Com.Cipherlab.Barcode;
using Com.Cipherlab.Barcode.Decoder;
using Com.Cipherlab.Barcode.Decoderparams;
using Receiving;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using JavaBeepType = Com.Cipherlab.Barcode.Decoder.BeepType;

namespace ModalNavigation.Droid
{
    public class DataReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Static, so values set by the two-argument constructor are shared with receivers built
        /// with the parameterless one, which leaves them untouched.
        /// </summary>
        public static int BeepType;
        public static ReaderManager Rm;
        private static string PABarcodeType;
        public bool WouldBeScanning { get; private set; }
        public DataReceiver()
        {
        }

        public DataReceiver(ReaderManager rm, int beepType)
        {
            Rm = rm;
            BeepType = beepType;
        }

        /// <summary>
        /// Appends ",type" only when a type is known: "012345678905" with "UPC A" becomes
        /// "012345678905,UPC A", while an unknown type sends the bare text. The message name
        /// matches the current scanner state; in Off, or in any state not listed, the scan is
        /// dropped.
        /// </summary>
        public void CallAppropriateScannerHandler(string data, string type)
        {
            if (!string.IsNullOrEmpty(type))
            {
                data += "," + type;
            }

            switch (ScannerClass.ScannerState)
            {
                case ScannerClass.ScannerStateType.Inquiry:
                    MessagingCenter.Send(data, "Inquiry");
                    break;
                case ScannerClass.ScannerStateType.LineItemList:
                    MessagingCenter.Send(data, "LineItemList");
                    break;
                case ScannerClass.ScannerStateType.LineItemDetail:
                    MessagingCenter.Send(data, "LineItemDetail");
                    break;
                case ScannerClass.ScannerStateType.PhysicalCount:
                    MessagingCenter.Send(data, "PhysicalCount");
                    break;
                case ScannerClass.ScannerStateType.VendorListPick:
                    MessagingCenter.Send(data, "VendorListPick");
                    break;

                case ScannerClass.ScannerStateType.SimplePhysicalCount:
                    MessagingCenter.Send(data, "SimplePhysicalCount");
                    break;
                case ScannerClass.ScannerStateType.LotteryReceiving:
                    MessagingCenter.Send(data, "LotteryReceiving");
                    break;
                case ScannerClass.ScannerStateType.Off:
                    break;
            }
        }
        /// <summary>
        /// Shared between the two PA726 broadcasts: the data intent stores the text and the
        /// datatype intent sends it, so the data must arrive first. If the type arrives first, the
        /// previous code is sent again, or an empty string before any scan.
        /// </summary>
        private static string lastScannedCode = "";
        private void ReceivePA726(Intent intent)
        {
            if (intent.Action == "unitech.scanservice.data")
            {
                var bundel = intent.Extras;
                if (null != bundel)
                {
                    lastScannedCode = bundel.GetString("text");
                }

            }
            if (intent.Action == "unitech.scanservice.datatype")
            {
                var bundel = intent.Extras;
                if (null != bundel)
                {
                    // The type arrives under the same "text" key as the data, but read as an int.
                    int barcodeType = bundel.GetInt("text");
                    CallAppropriateScannerHandler(lastScannedCode, LookupPA726Barcode(barcodeType));
                }
            }
        }
        private void ReceiveEA602(Intent intent)
        {
            var barcode = intent.GetByteArrayExtra("barcode");
            int barocodelen = intent.GetIntExtra("length", 0);
            sbyte temp = intent.GetByteExtra("barcodeType", 0);
            // Decoded with the platform default encoding. The type byte is mapped to the same
            // names the PA726 lookup gives, so handlers see one set of labels.
            System.String barcodeStr = System.Text.Encoding.Default.GetString(barcode);
            CallAppropriateScannerHandler(barcodeStr, LookupEA602Barcode(temp));
        }

        /// <summary>
        /// Codes not in this list give an empty string, which leaves the scan without a type
        /// suffix.
        /// </summary>
        private string LookupPA726Barcode(int barcodeType)
        {
            //From http://techdocs.unitech-global.com/v002022/com_unitech_api_scan_ScanManager_BarcodeType.html
            switch (barcodeType)
            {
                case 8:
                    return "UPC A";
                case 9:
                    return "UPC E";
                case 10:
                    return "EAN8";
                case 11:
                    return "EAN13";
                case 19:
                    return "CODE39";
            }
            return "";
        }
        /// <summary>
        /// Same five names as LookupPA726Barcode, keyed by this scanner's own type codes; any other
        /// code also returns an empty string.
        /// </summary>
        private string LookupEA602Barcode(sbyte barcodeType)
        {
            switch (barcodeType)
            {
                case 99:
                    return "UPC A";
                case 69:
                    return "UPC E";
                case 68:
                    return "EAN8";
                case 100:
                    return "EAN13";
                case 98:
                    return "CODE39";
            }
            return "";
        }
        private void ReceiveCypherLab(Context context, Intent intent)
        {

            // Both soft-trigger data and data passed to the app carry the text and the type name
            // in string extras.
            if (intent.Action == "com.cipherlab.barcodebaseapi.SOFTTRIGGER_DATA" ||
                intent.Action == "com.cipherlab.barcodebaseapi.PASS_DATA_2_APP")
            {
                string barcodeType = intent.GetStringExtra("Decoder_CodeType_String");
                CallAppropriateScannerHandler(intent.GetStringExtra("Decoder_Data"), barcodeType);
            }
            else if (intent.Action == "com.cipherlab.barcodebaseapi.SERVICE_CONNECTED")
            {
                // Each setting follows a read, change, write pattern, so fields not touched here
                // keep the reader's current values. If any call throws, the remaining steps are
                // skipped and a short toast shows the exception message.
                NotificationParams NotificationParam = new NotificationParams();
                try
                {
                    Rm.Get_NotificationParams(NotificationParam);
                    NotificationParam.ReaderBeep = ConvertBeepToJava((SettingsDetails.BeepType)BeepType);
                    Rm.Set_NotificationParams(NotificationParam);

                    ReaderOutputConfiguration ReaderOutputConfiguration = new ReaderOutputConfiguration();
                    Rm.Get_ReaderOutputConfiguration(ReaderOutputConfiguration);
                    // Turns off keyboard emulation and the automatic Enter character on the
                    // reader's output.
                    ReaderOutputConfiguration.EnableKeyboardEmulation = KeyboardEmulationType.None;
                    ReaderOutputConfiguration.AutoEnterChar = OutputEnterChar.None;
                    Rm.Set_ReaderOutputConfiguration(ReaderOutputConfiguration);

                    // UpcE and UpcE1 match none of the branches in HandleBarcodeBehavior, so their
                    // settings are read and written back unchanged; the four 2D types after them
                    // are switched off.
                    HandleBarcodeBehavior<UpcE>(Rm);
                    HandleBarcodeBehavior<UpcE1>(Rm);
                    HandleBarcodeBehavior<QRCode>(Rm);
                    HandleBarcodeBehavior<Aztec>(Rm);
                    HandleBarcodeBehavior<DataMatrix>(Rm);
                    HandleBarcodeBehavior<MaxiCode>(Rm);
                }
                catch (System.Exception ex)
                {
                    Toast.MakeText(context, "Error setting scanner config " + ex.Message, ToastLength.Short).Show();
                }
            }
        }
        public override void OnReceive(Context context, Intent intent)
        {
            // Models are compared upper-cased, so "pa726" also routes to the PA726 parser. Any
            // other model goes to the CipherLab parser.
            if (DeviceInfo.Model.ToUpper() == "PA726")
            {
                ReceivePA726(intent);
            }
            else if (DeviceInfo.Model.ToUpper() == "EA602")
            {
                ReceiveEA602(intent);
            }
            else
            {
                ReceiveCypherLab(context, intent);
            }
        }

        /// <summary>
        /// T must have a public parameterless constructor and implement ISymbologyInterface, or
        /// creation or the cast fails at run time. The symbology's current settings are read first,
        /// and only the Enable flag is changed, to False, for the seven 2D types checked below.
        /// </summary>
        private void HandleBarcodeBehavior<T>(ReaderManager Rm)
        {
            ISymbologyInterface SymbologyInterface = (ISymbologyInterface)Activator.CreateInstance(typeof(T));
            Rm.Get_Symbology(SymbologyInterface);
            Enable_State Enable_State = Enable_State.False;
            SymbologyType SymbologyType = SymbologyInterface.SymbologyType;

            if (SymbologyType == SymbologyType.QRCode)
            {
                ((QRCode)SymbologyInterface).Enable = Enable_State;
            }

            if (SymbologyType == SymbologyType.Aztec)
            {
                ((Aztec)SymbologyInterface).Enable = Enable_State;
            }

            if (SymbologyType == SymbologyType.DataMatrix)
            {
                ((DataMatrix)SymbologyInterface).Enable = Enable_State;
            }

            if (SymbologyType == SymbologyType.MaxiCode)
            {
                ((MaxiCode)SymbologyInterface).Enable = Enable_State;
            }

            if (SymbologyType == SymbologyType.MicroPDF417)
            {
                ((MicroPDF417)SymbologyInterface).Enable = Enable_State;
            }
            if (SymbologyType == SymbologyType.MicroQR)
            {
                ((MicroQR)SymbologyInterface).Enable = Enable_State;
            }
            if (SymbologyType == SymbologyType.Pdf417)
            {
                ((PDF417)SymbologyInterface).Enable = Enable_State;
            }
            // Writes the object back even when no branch matched.
            Rm.Set_Symbology(SymbologyInterface);
        }

        /// <summary>
        /// Maps each app beep setting to the library value of the same name; any value without a
        /// case falls back to Default.
        /// </summary>
        private JavaBeepType ConvertBeepToJava(SettingsDetails.BeepType myBeep)
        {
            switch (myBeep)
            {
                case SettingsDetails.BeepType.Alarm2:
                    return JavaBeepType.Alarm2;
                case SettingsDetails.BeepType.Alarm3:
                    return JavaBeepType.Alarm3;
                case SettingsDetails.BeepType.Default:
                    return JavaBeepType.Default;
                case SettingsDetails.BeepType.Hwandsw:
                    return JavaBeepType.Hwandsw;
                case SettingsDetails.BeepType.LowBatt:
                    return JavaBeepType.LowBatt;
                case SettingsDetails.BeepType.MenuPop:
                    return JavaBeepType.MenuPop;
                case SettingsDetails.BeepType.MsgBox:
                    return JavaBeepType.MsgBox;
                case SettingsDetails.BeepType.Mute:
                    return JavaBeepType.Mute;
                case SettingsDetails.BeepType.Notify:
                    return JavaBeepType.Notify;
                case SettingsDetails.BeepType.VoicBeep:
                    return JavaBeepType.VoicBeep;
                default:
                    return JavaBeepType.Default;
            }
        }
    }
}
