/*
 * Sets up the application's root navigation over the menu page and passes sleep and resume to the
 * scanner service and, as "Sleep" and "Resume" messages, to any subscribers. BlueToothModel backs
 * a Bluetooth printer picker. It saves the chosen device to MainSettings and keeps a sleep time.
 * From the selection and its connection flag it works out which controls are enabled. While
 * connected, it cancels printing or restarts the printer interface when those messages arrive.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace Receiving
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            var menu = new Pages.MenuPage();

            // Both platform calls run before MainPage is assigned, and nothing they return is kept
            // here.
            DependencyService.Get<IMessage>().GetVersion();
            DependencyService.Get<IMessage>().GetIdentifier();
            MainPage = new NavigationPage(menu);
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        /// <summary>
        /// The scanner is paused first; the "Sleep" message then lets a connected BlueToothModel
        /// cancel printing.
        /// </summary>
        protected override void OnSleep()
        {
            DependencyService.Get<IMessage>().SleepScanner();
            MessagingCenter.Send<App>(this, "Sleep");
            // Handle when your app sleeps
        }

        /// <summary>
        /// Mirrors OnSleep: the scanner resumes, then connected models restart the printer
        /// interface.
        /// </summary>
        protected override void OnResume()
        {
            DependencyService.Get<IMessage>().ResumeScanner();
            MessagingCenter.Send<App>(this, "Resume");
            // Handle when your app resumes
        }


    }

    public class BlueToothModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string SelectedBthDevice { get {
                return _selectedBthDevice;
            }
            set
            {
                // The chained assignment stores the device both in the field and in MainSettings
                // before saving, so the choice is persisted with the settings.
                _selectedBthDevice = MainSettings.BlueToothPrinterSelected = value;
                string result;
                MainSettings.Save(out result);
                // An empty property name tells bindings that every property changed, so the
                // enabled flags, which depend on the selection, are re-read.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
        private bool _isConnected { get; set; } = false;
        private string _selectedBthDevice = "";
        private int _sleepTime { get; set; } = 250;
        /// <summary>
        /// Exposed as text for input binding; text Int32.Parse rejects, such as "abc" or "", keeps
        /// the previous value (250 by default), and no change is raised.
        /// </summary>
        public string SleepTime
        {
            get
            {

                return _sleepTime.ToString();
            }
            set
            {
                try
                {
                    _sleepTime = Int32.Parse(value);
                }
                catch
                {
                    //do nothing
                }
            }
        }
        private bool _isSelectedBlueToothDevice
        {
            get
            {
                // Both null and "" count as no device selected.
                if (string.IsNullOrEmpty(SelectedBthDevice))
                {
                    return false;
                }
                return true;
            }

        }
        public bool IsConnectEnabled
        {
            get
            {

                // With device "X" selected and not connected, Connect is enabled and Disconnect is
                // not; with no device, both are disabled.
                if (!_isSelectedBlueToothDevice) return false;
                return !_isConnected;
            }
        }

        public bool IsDisconnectEnabled
        {
            get
            {
                if (!_isSelectedBlueToothDevice) return false;
                return  _isConnected;
            }
        }
        public bool IsPickerEnabled
        {
            get
            {
                 // The picker is locked while connected, so the device cannot change under an open
                 // connection.
                 return !_isConnected;
            }
        }
        public ObservableCollection<string> ListOfDevices { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Connecting hands the selected printer an empty label, as Resume does; disconnecting
        /// cancels printing, as Sleep does.
        /// </summary>
        public void SetConnected(bool connected)
        {
            if (connected)
            {
                DependencyService.Get<IBlueTooth>().PrintLabelInterface(SelectedBthDevice, "", _sleepTime);
            }
            else
            {
                DependencyService.Get<IBlueTooth>().Cancel();
            }
            // The flag is set only after the service call returns, so an exception there leaves
            // the previous state.
            _isConnected = connected;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
        public BlueToothModel()
        {
            //this is for the app backround receive to stop printing.
            MessagingCenter.Subscribe<App>(this, "Sleep", (obj) =>
            {
                // Both handlers act only while connected, so a disconnected model ignores app
                // sleep and resume.
                if (_isConnected)
                {
                    DependencyService.Get<IBlueTooth>().Cancel();
                }
            });
            MessagingCenter.Subscribe<App>(this, "Resume", (obj) =>
            {
                if (_isConnected)
                {
                    DependencyService.Get<IBlueTooth>().PrintLabelInterface(SelectedBthDevice,"", _sleepTime);
                }
            });
            try
            {
                // On failure the empty default list stays and the error text is shown as an alert.
                ListOfDevices = DependencyService.Get<IBlueTooth>().PairedDevices();
            }
            catch(Exception ex)
            {
               Application.Current.MainPage.DisplayAlert("Attention", ex.Message, "Ok");
            }
        }
    }



 }
