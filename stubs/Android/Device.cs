// Stand-in for the handheld itself: its settings (environment variables), its paired Bluetooth
// printers (a file per printer in the device folder) and its scanner SDKs: CipherLab's
// ReaderManager, the Unitech PA726 scan service (broadcasts) and the EA602's ScanManager. The
// model decides which SDK is live; a scan reaches the app as that SDK's broadcast.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Com.Cipherlab.Barcode.Decoder;
using Com.Cipherlab.Barcode.Decoderparams;

namespace Android.Runtime
{
    internal static class DeviceState
    {
        internal static string Dir, Model, Manufacturer;
        internal static List<string> Printers;
        static readonly string[] TypeNames = { "UPC A", "UPC E", "EAN8", "EAN13", "CODE39" };
        static readonly int[] Pa726Types = { 8, 9, 10, 11, 19 };
        static readonly sbyte[] Ea602Types = { 99, 69, 68, 100, 98 };
        static bool pa726Started, pa726Sound;

        internal static bool Connected => System.Environment.GetEnvironmentVariable("RECEIVING_CONNECTED") != "0";
        internal static bool SwitchedOff(string printer) => (System.Environment.GetEnvironmentVariable("RECEIVING_PRINTERS_OFF") ?? "").Split(',', StringSplitOptions.TrimEntries).Contains(printer);
        static string Live => Model.ToUpper() == "PA726" || Model.ToUpper() == "EA602" ? Model.ToUpper() : "CipherLab";

        // Reads the settings, makes the device folder and puts the app's Personal folder in it
        // (.NET reads Personal as $XDG_DOCUMENTS_DIR, else $HOME/Documents); the SDKs and the
        // audio player start as after a boot.
        internal static void Load()
        {
            Dir = Path.GetFullPath(Env("RECEIVING_DEVICE_DIR", Path.Combine(Directory.GetCurrentDirectory(), "device")));
            Model = Env("RECEIVING_DEVICE_MODEL", "RS30");
            Manufacturer = Env("RECEIVING_DEVICE_MANUFACTURER", Live == "PA726" ? "Unitech" : Live == "EA602" ? "Urovo" : "CipherLab");
            string printers = System.Environment.GetEnvironmentVariable("RECEIVING_PRINTERS") ?? "ZQ520";
            Printers = printers.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            string home = Path.Combine(Dir, "files", "home");
            Directory.CreateDirectory(home);
            Directory.CreateDirectory(Path.Combine(Dir, "Documents"));
            Directory.CreateDirectory(Path.Combine(Dir, "sdcard", "download"));
            System.Environment.SetEnvironmentVariable("HOME", home);
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            Com.Cipherlab.Barcode.ReaderManager.Instance = null;
            Android.Device.ScanManager.Reset();
            pa726Started = pa726Sound = false;
            Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current = new Plugin.SimpleAudioPlayer.AssetPlayer();
        }

        static string Env(string name, string fallback)
        {
            string value = System.Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // The PA726 scan service takes its orders as broadcasts from the app.
        internal static void Receive(Intent intent)
        {
            if (Live == "PA726" && intent.Action == "unitech.scanservice.start")
            {
                pa726Started = intent.Extras.Get("close") as bool? == true;
            }
            if (Live == "PA726" && intent.Action == "unitech.scanservice.sound")
            {
                pa726Sound = intent.Extras.Get("sound") as bool? == true;
            }
        }

        // The trigger: the live SDK, if it is scanning, decodes the code and broadcasts it.
        internal static void Scan(string code, string type)
        {
            type = string.IsNullOrWhiteSpace(type) ? "UPC A" : type.Trim();
            int known = Array.FindIndex(TypeNames, n => n.Replace(" ", "") == type.ToUpper().Replace(" ", "").Replace("-", ""));
            type = known < 0 ? type : TypeNames[known];
            if (Live == "EA602")
            {
                Android.Device.ScanManager.Decode(code, known < 0 ? (sbyte)0 : Ea602Types[known]);
            }
            else if (Live == "CipherLab")
            {
                Com.Cipherlab.Barcode.ReaderManager.Instance?.Decode(code, type);
            }
            else if (pa726Started)
            {
                if (pa726Sound)
                {
                    AndroidHost.Print("[beep]");
                }
                AndroidHost.Broadcast(new Intent("unitech.scanservice.data").Put("text", code));
                AndroidHost.Broadcast(new Intent("unitech.scanservice.datatype").Put("text", known < 0 ? 0 : Pa726Types[known]));
            }
        }
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        /// <summary>
        /// Always true, where Android reports whether Bluetooth is switched on.
        /// </summary>
        public bool IsEnabled => true;
        public ICollection<BluetoothDevice> BondedDevices => DeviceState.Printers.Select((name, i) => new BluetoothDevice(name, i)).ToList();
    }

    public sealed class BluetoothClass
    {
        /// <summary>
        /// The same fixed value for every paired device, whatever kind it is.
        /// </summary>
        public int MajorDeviceClass => 1536;
    }

    public sealed class BluetoothDevice
    {
        internal BluetoothDevice(string name, int index)
        {
            Name = name;
            // Addresses are made from the pairing order instead of the hardware: the first printer
            // in RECEIVING_PRINTERS gets 00:0C:BF:00:00:01, the second 00:0C:BF:00:00:02.
            Address = "00:0C:BF:00:00:" + (index + 1).ToString("X2");
        }

        public string Name { get; }
        public string Address { get; }
        public BluetoothClass BluetoothClass { get; } = new BluetoothClass();
        public Java.Lang.Class Class { get; } = new Java.Lang.Class();

        /// <summary>
        /// Both socket factories ignore the UUID and make the same socket, which reaches the
        /// printer's file by its name.
        /// </summary>
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(Name);

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(Name);
    }

    // A connection to a paired printer: what is written is appended to its file. One switched off
    // (RECEIVING_PRINTERS_OFF) does not connect.
    public sealed class BluetoothSocket
    {
        readonly string printer;
        FileStream stream;

        internal BluetoothSocket(string printer)
        {
            this.printer = printer;
        }

        public bool IsConnected => stream != null;
        public Stream OutputStream => stream;

        public void Connect()
        {
            if (!DeviceState.Printers.Contains(printer) || DeviceState.SwitchedOff(printer))
            {
                throw new IOException("read failed, socket might closed or timeout");
            }
            stream = stream ?? new FileStream(Path.Combine(DeviceState.Dir, "printer-" + printer + ".txt"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        }

        public void Close()
        {
            stream?.Dispose();
            stream = null;
        }
    }
}

namespace Android.Device
{
    // The EA602's scanner; its parameters and state belong to the device.
    public class ScanManager
    {
        static Dictionary<int, int> ints;
        static Dictionary<int, string> strings;
        static bool open, decoding, allSymbologies;
        static int outputMode;

        internal static void Reset()
        {
            ints = new Dictionary<int, int>();
            strings = new Dictionary<int, string> { [200000] = "android.intent.ACTION_DECODE_DATA" };
            open = decoding = false;
            allSymbologies = true;
            outputMode = 1;
        }

        // 0 sends decodes as broadcasts; 1 (the default) types them as keys.
        public int OutputMode => outputMode;

        public bool OpenScanner() => open = decoding = true;

        public int[] GetParameterInts(int[] ids) => ids.Select(id => ints.TryGetValue(id, out int value) ? value : 0).ToArray();

        public int SetParameterInts(int[] ids, int[] values)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                ints[ids[i]] = values[i];
            }
            return 0;
        }

        public string[] GetParameterString(int[] ids) => ids.Select(id => strings.TryGetValue(id, out string value) ? value : "").ToArray();

        public bool EnableAllSymbologies(bool enable)
        {
            allSymbologies = enable;
            return true;
        }

        public bool SwitchOutputMode(int mode)
        {
            outputMode = mode;
            return true;
        }

        public bool StartDecode() => decoding = open;

        public bool StopDecode()
        {
            decoding = false;
            return true;
        }

        internal static void Decode(string code, sbyte type)
        {
            if (decoding && outputMode == 0 && allSymbologies)
            {
                byte[] data = System.Text.Encoding.Default.GetBytes(code);
                AndroidHost.Broadcast(new Intent(strings[200000]).Put("barcode", data).Put("length", data.Length).Put("barcodeType", type));
            }
        }
    }
}

namespace Android.Device.Scanner.Configuration
{
    public sealed class Triggering
    {
        int value;

        public static Triggering[] Values() => Enumerable.Range(0, 3).Select(i => new Triggering { value = i }).ToArray();

        public int ToInt() => value;
    }
}

namespace Com.Cipherlab.Barcode
{
    // CipherLab's reader service: settings objects are read and written whole; while active, a
    // decode is broadcast as PASS_DATA_2_APP.
    public sealed class ReaderManager
    {
        internal static ReaderManager Instance;
        readonly Dictionary<Type, object> settings = new Dictionary<Type, object>();
        bool active;

        public static ReaderManager InitInstance(Context context)
        {
            if (Instance == null)
            {
                Instance = new ReaderManager();
                AndroidHost.Broadcast(new Intent("com.cipherlab.barcodebaseapi.SERVICE_CONNECTED"));
            }
            return Instance;
        }

        public void SetActive(bool active) => this.active = active;

        public void Get_NotificationParams(NotificationParams value) => Read(value);

        public void Set_NotificationParams(NotificationParams value) => Write(value);

        public void Get_ReaderOutputConfiguration(ReaderOutputConfiguration value) => Read(value);

        public void Set_ReaderOutputConfiguration(ReaderOutputConfiguration value) => Write(value);

        public void Get_Symbology(ISymbologyInterface value) => Read(value);

        public void Set_Symbology(ISymbologyInterface value) => Write(value);

        void Read(object target)
        {
            if (settings.TryGetValue(target.GetType(), out object stored))
            {
                Copy(stored, target);
            }
        }

        void Write(object source) => settings[source.GetType()] = Copy(source, Activator.CreateInstance(source.GetType()));

        static object Copy(object from, object to)
        {
            foreach (var property in from.GetType().GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(to, property.GetValue(from));
            }
            return to;
        }

        internal void Decode(string code, string type)
        {
            if (active)
            {
                AndroidHost.Broadcast(new Intent("com.cipherlab.barcodebaseapi.PASS_DATA_2_APP").Put("Decoder_Data", code).Put("Decoder_CodeType_String", type));
            }
        }
    }
}

namespace Com.Cipherlab.Barcode.Decoder
{
    public enum BeepType
    {
        Default,
        Alarm2,
        Alarm3,
        Hwandsw,
        LowBatt,
        MenuPop,
        MsgBox,
        Mute,
        Notify,
        VoicBeep
    }

    public enum KeyboardEmulationType
    {
        InputMethod,
        None
    }

    public enum OutputEnterChar
    {
        Enter,
        None
    }

    public enum Enable_State
    {
        True,
        False
    }

    public enum SymbologyType
    {
        UpcE,
        UpcE1,
        QRCode,
        Aztec,
        DataMatrix,
        MaxiCode,
        MicroPDF417,
        MicroQR,
        Pdf417
    }
}

namespace Com.Cipherlab.Barcode.Decoderparams
{
    public class NotificationParams
    {
        public BeepType ReaderBeep { get; set; }
    }

    public class ReaderOutputConfiguration
    {
        public KeyboardEmulationType EnableKeyboardEmulation { get; set; }
        public OutputEnterChar AutoEnterChar { get; set; }
    }

    public interface ISymbologyInterface
    {
        SymbologyType SymbologyType { get; }
    }

    // Each symbology's settings; its type is named after its class.
    public abstract class Symbology : ISymbologyInterface
    {
        public Enable_State Enable { get; set; }
        public SymbologyType SymbologyType => Enum.Parse<SymbologyType>(GetType().Name, true);
    }

    public sealed class UpcE : Symbology
    {
    }

    public sealed class UpcE1 : Symbology
    {
    }

    public sealed class QRCode : Symbology
    {
    }

    public sealed class Aztec : Symbology
    {
    }

    public sealed class DataMatrix : Symbology
    {
    }

    public sealed class MaxiCode : Symbology
    {
    }

    public sealed class MicroPDF417 : Symbology
    {
    }

    public sealed class MicroQR : Symbology
    {
    }

    public sealed class PDF417 : Symbology
    {
    }
}
