/*
 * Prints a text label on a paired Bluetooth printer and lists paired devices for the shared
 * IBlueTooth service, which is registered through the Xamarin.Forms dependency attribute.
 * PrintLabelInterface hands the work to a thread-pool task. There, PrintLabel checks the adapter,
 * picks the first bonded device whose name contains the given text, opens an RFCOMM socket, writes
 * the label and closes the socket. Failures are reported to the user as toasts through
 * WebPortal.SafeToast. PairedDevices supplies the names to choose from, and Cancel signals the
 * token source that the latest print created.
 */
using Android.Bluetooth;
using Android.OS;
using Java.IO;
using Java.Util;
using LocalDataAccess.Droid;
using Receiving;
using Receiving.Droid;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
[assembly: Dependency(typeof(ModalNavigation.Droid.BlueTooth))]
namespace ModalNavigation.Droid
{
    public class BlueTooth : IBlueTooth
    {
        private const int RequestResolveError = 1000;

        /// <summary>
        /// Replaced with a new source at the start of every PrintLabel call, so Cancel only reaches
        /// the most recent one; it stays null until the first print.
        /// </summary>
        private System.Threading.CancellationTokenSource _ct { get; set; }
        public BlueTooth()
        {
        }
        /// <summary>
        /// Returns at once without waiting, because the label is printed on a thread-pool task; the
        /// caller gets no result or error back. PrintLabel uses sleepTime twice, as a delay before
        /// the work starts and as a wait after writing.
        /// </summary>
        public void PrintLabelInterface(string name, string labelContents, int sleepTime = 500)
        {
            Task.Run(async () =>
            {
                return PrintLabel(name, sleepTime, labelContents);
            });
        }

        private async Task PrintLabel(string name, int sleepTime, string labelToPrint)
        {
            BluetoothDevice device = null;
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
            BluetoothSocket BthSocket = null;
            _ct = new CancellationTokenSource();

            try
            {
                // Blocks the thread-pool thread for sleepTime milliseconds before the adapter is
                // touched.
                Thread.Sleep(sleepTime);
                adapter = BluetoothAdapter.DefaultAdapter;
                if (null == adapter)
                {
                    await WebPortal.SafeToast(Android.App.Application.Context, "No Bluetooth adapter found.", Android.Widget.ToastLength.Long);
                    return;
                }
                if (!adapter.IsEnabled)
                {
                    await WebPortal.SafeToast(Android.App.Application.Context, "Bluetooth adapter is not enabled.", Android.Widget.ToastLength.Long);
                    return;
                }

                // Case-insensitive substring match where the first bonded device wins: name "lbl"
                // matches "Printer LBL-01". An empty name matches the first bonded device, since
                // IndexOf of an empty string returns 0. A null name throws and ends in the outer
                // catch's toast.
                foreach (var blueToothDevice in adapter.BondedDevices)
                {
                    if (blueToothDevice.Name.ToUpper().IndexOf(name.ToUpper()) >= 0)
                    {
                        device = blueToothDevice;
                        break;
                    }
                }

                if (null == device)
                {
                    await WebPortal.SafeToast(Android.App.Application.Context, "Named device not found.", Android.Widget.ToastLength.Long);
                }
                else
                {
                    var thisUuid = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                    // Insecure RFCOMM sockets need API level 10 or later; older versions fall back
                    // to the secure call.
                    if ((int)Build.VERSION.SdkInt >= 10)
                    {
                        BthSocket = device.CreateInsecureRfcommSocketToServiceRecord(thisUuid);
                    }
                    else
                    {
                        BthSocket = device.CreateRfcommSocketToServiceRecord(thisUuid);
                    }
                    String deviceAddress = device.Address;
                    if (null != BthSocket)
                    {
                        //Calling Connect silently fails if the printer already has a connection
                        try
                        {
                            BthSocket.Connect();
                        }
                        catch (Exception e) { }//Already connected, or unreachable: IsConnected below tells which
                        // Only writes if Connect succeeded or a connection was already there.
                        // Otherwise the user is told it could not connect.
                        if (BthSocket.IsConnected)
                        {
                            using (var osw = new OutputStreamWriter(BthSocket.OutputStream))
                            {
                                using (var bw = new Java.IO.BufferedWriter(osw))
                                {
                                    try
                                    {
                                        bw.Write(labelToPrint);
                                        bw.Flush();
                                    }
                                    catch (Exception e) { }//Assume the label was printed OK, some printers will issue an EOF error because they disconnected assuming they are done.
                                }
                            }
                            // Gives the printer sleepTime milliseconds after the write before
                            // checking whether the link is still up.
                            Thread.Sleep(sleepTime);
                            if (!BthSocket.IsConnected)
                            {
                                await WebPortal.SafeToast(Android.App.Application.Context, "Unable to connect to printer.", Android.Widget.ToastLength.Long);
                                // Jumps to the outer catch, so the user sees a second toast,
                                // "Bluetooth device disconnected.", after this one; the finally
                                // block still closes the socket.
                                throw new Exception();
                            }
                        }
                        else
                        {
                            await WebPortal.SafeToast(Android.App.Application.Context, "Unable to connect to printer.", Android.Widget.ToastLength.Long);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                await WebPortal.SafeToast(Android.App.Application.Context, "Bluetooth device disconnected.", Android.Widget.ToastLength.Long);
            }
            finally
            {
                // Runs on every path once a socket was created, including the early returns inside
                // the try; before a socket exists nothing is closed.
                if (null != BthSocket)
                {
                    BthSocket.Close();
                }
                device = null;
                adapter = null;
            }
        }

        private BluetoothSocket CreateRfcommSocket(BluetoothDevice bTdevice)
        {
            return (BluetoothSocket)bTdevice.Class.GetMethod("createRfcommSocket", new Java.Lang.Class[] { Java.Lang.Integer.Type }).
             Invoke(bTdevice, Java.Lang.Integer.ValueOf(1));
        }
        /// <summary>
        /// Only signals the token source; before the first print there is nothing to signal and the
        /// call does nothing.
        /// </summary>
        public void Cancel()
        {
            if (null != _ct)
            {
                _ct.Cancel();
            }
        }
        /// <summary>
        /// Returns a new collection on each call, holding the names of bonded devices whose major
        /// class number is 1536; other bonded devices are left out. The collection is not updated
        /// afterwards.
        /// </summary>
        public ObservableCollection<string> PairedDevices()
        {
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
            ObservableCollection<string> ob = new ObservableCollection<string>();
            foreach (var blueToothDevice in adapter.BondedDevices)
            {
                if ((int)blueToothDevice.BluetoothClass.MajorDeviceClass == 1536)
                {
                    ob.Add(blueToothDevice.Name);
                }
            }
            return ob;
        }
    }
}
