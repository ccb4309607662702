/*
 * Each control mirrors a MainSettings field. OnAppearing reloads the settings file and fills the
 * controls while _loading is set, and user edits go back through Save. Test, Sign On and a company
 * choice call the IWebPortal service with this page; LoadCompanies and LoadStores fill the pickers
 * from the local database and choose the saved company and store again. Choosing a store writes
 * MainSettings.selectedStore. Portal calls need a URL: when FixUrl throws, the spinner stops and
 * the message shows as an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Receiving.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Receiving
{
    /// <summary>
    /// The device settings: web service, sign on, company and store, scanning, sound, label
    /// printer and the error log. Every change is saved through MainSettings at once.
    /// </summary>
    public class SettingsDetails : ContentPage
    {
        /// <summary>
        /// The scanner's beep; stored in MainSettings.BeepType by value.
        /// </summary>
        public enum BeepType
        {
            /// <summary>
            /// The position is the stored value, so Mute is 0, Default 1, Alarm2 2; new names go at
            /// the end or saved choices change meaning.
            /// </summary>
            Mute,
            Default,
            Alarm2,
            Alarm3,
            Hwandsw,
            LowBatt,
            MenuPop,
            MsgBox,
            Notify,
            VoicBeep
        }

        /// <summary>
        /// The URL is saved on Done, not on each keystroke; Url() saves again before every call, so
        /// unfinished text is still used.
        /// </summary>
        private readonly Entry _url = new Entry { Placeholder = "Web service url", Keyboard = Keyboard.Url };
        private readonly Entry _user = new Entry { Placeholder = "User" };
        /// <summary>
        /// Read through the public Password property; Save never writes the user or password to
        /// MainSettings.
        /// </summary>
        private readonly Entry _password = new Entry { Placeholder = "Password", IsPassword = true };
        private readonly Picker _companies = new Picker { Title = "Company", ItemDisplayBinding = new Binding("Name") };
        private readonly Picker _stores = new Picker { Title = "Store", ItemDisplayBinding = new Binding("Name") };
        private readonly Switch _backOffice = new Switch();
        private readonly Switch _allScans = new Switch();
        private readonly ActivityIndicator _busy = new ActivityIndicator();
        private readonly CompanyViewModel _companyViewModel = new CompanyViewModel();
        /// <summary>
        /// Replaced on each LoadStores; Stores_SelectedIndexChanged indexes into it, so it must
        /// stay the picker's ItemsSource.
        /// </summary>
        private ObservableCollection<Store> _storeList = new ObservableCollection<Store>();
        /// <summary>
        /// Set once companies arrive after a sign on; from then on Sign On only fetches companies.
        /// Nothing here clears it.
        /// </summary>
        private bool _signedOn;
        /// <summary>
        /// True while code fills controls, so Save and the picker handlers ignore changes that did
        /// not come from the user.
        /// </summary>
        private bool _loading;

        public string UserName => _user.Text;

        public string Password => _password.Text;

        public SettingsDetails()
        {
            Title = "Settings";
            // The view model starts at -1 as the picker does, so choosing the first company
            // reaches its setter; an out-of-range index keeps its company, the saved one.
            _companyViewModel.SelectedCompany = MainSettings.selectedCompany;
            _companyViewModel.CompanySelectedIndex = -1;
            _companies.BindingContext = _companyViewModel;
            _companies.SetBinding(Picker.ItemsSourceProperty, "CompanyList");
            // Two-way, so a choice in the picker writes CompanySelectedIndex back to the view
            // model.
            _companies.SetBinding(Picker.SelectedIndexProperty, "CompanySelectedIndex", BindingMode.TwoWay);
            _companies.SelectedIndexChanged += Companies_SelectedIndexChanged;
            _stores.SelectedIndexChanged += Stores_SelectedIndexChanged;
            // Each of these saves at once; OnAppearing sets the switches under _loading, so
            // restoring them does not save back.
            _url.Completed += (s, e) => Save();
            _backOffice.Toggled += (s, e) => Save();
            _allScans.Toggled += (s, e) => Save();

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        _url,
                        MakeButton("Test", Test_Clicked),
                        _user,
                        _password,
                        MakeButton("Sign On", SignOn_Clicked),
                        _companies,
                        _stores,
                        Row("Back Office", _backOffice),
                        Row("All Scans", _allScans),
                        MakeButton("Beep Type", BeepType_Clicked),
                        MakeButton("Printer", (s, e) => Navigation.PushAsync(new BlueToothSetup())),
                        MakeButton("Test Print", (s, e) => LabelPrint.TestPrint()),
                        MakeButton("View Log", (s, e) => Navigation.PushAsync(new ViewLog())),
                        _busy
                    }
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Setting IsToggled below raises Toggled; without this flag Save would run with
            // half-restored values.
            _loading = true;
            // Reloaded each time the page shows, so changes saved elsewhere appear; a load error
            // is ignored and the fields keep their values.
            MainSettings.Load(out string error);
            _url.Text = MainSettings.WebServiceUrl;
            _backOffice.IsToggled = MainSettings.IsBackOffice == true;
            _allScans.IsToggled = MainSettings.AllScans;
            _loading = false;
            // false leaves _signedOn as it is; the companies come from the local database, with no
            // portal call.
            LoadCompanies(false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Saves first, so a URL typed without pressing Done is kept; returning true stops the
            // default back handling.
            Save();
            Navigation.PopModalAsync();
            return true;
        }

        private static Button MakeButton(string text, EventHandler clicked)
        {
            var button = new Button { Text = text };
            button.Clicked += clicked;
            return button;
        }

        private static View Row(string prompt, View view)
        {
            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = prompt, FontSize = 22 }, view } };
        }

        private void Save()
        {
            // Skipped while controls are filled, else restoring one switch would save the other
            // switch's stale state.
            if (_loading)
            {
                return;
            }
            MainSettings.WebServiceUrl = _url.Text;
            MainSettings.IsBackOffice = _backOffice.IsToggled;
            MainSettings.AllScans = _allScans.IsToggled;
            MainSettings.Save(out string error);
        }

        private string Url()
        {
            Save();
            return MainSettings.FixUrl(MainSettings.WebServiceUrl);
        }

        private void Test_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Started before Url() can throw, so the catch stops it; on success nothing here
                // stops it, only TurnOffProgressBar, LoadCompanies or LoadStores do.
                _busy.IsRunning = true;
                DependencyService.Get<IWebPortal>().Test(Url(), this);
            }
            catch (ArgumentException ex)
            {
                TurnOffProgressBar();
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
        }

        private void SignOn_Clicked(object sender, EventArgs e)
        {
            try
            {
                _busy.IsRunning = true;
                // After companies have arrived once, only the company list is fetched again.
                if (_signedOn)
                {
                    DependencyService.Get<IWebPortal>().GetCompanies(this, Url());
                }
                else
                {
                    DependencyService.Get<IWebPortal>().SignonAndGetCompanies(this, Url());
                }
            }
            catch (ArgumentException ex)
            {
                TurnOffProgressBar();
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
        }

        public void TurnOffProgressBar()
        {
            _busy.IsRunning = false;
        }

        /// <summary>
        /// Called by the portal once the user's companies are stored, and on appearing; the saved
        /// company is chosen again.
        /// </summary>
        public async void LoadCompanies(bool signedOn = true)
        {
            // |= so the call from OnAppearing, with false, never clears an earlier sign on.
            _signedOn |= signedOn;
            TurnOffProgressBar();
            var companies = await DALLocal.GetCompanies();
            // Clearing and refilling the bound list and setting the index raise
            // SelectedIndexChanged; _loading keeps those from asking the portal for stores.
            _loading = true;
            _companyViewModel.CompanyList.Clear();
            foreach (var company in companies)
            {
                _companyViewModel.CompanyList.Add(company);
            }
            // With no saved company, or one not in the list, FirstOrDefault gives null and IndexOf
            // gives -1, leaving nothing chosen.
            _companies.SelectedIndex = companies.IndexOf(companies.FirstOrDefault(p => p.CompanyId == MainSettings.selectedCompany?.CompanyId));
            _loading = false;
            // Stores follow the company held in MainSettings, not the picker's item.
            LoadStores();
        }

        /// <summary>
        /// Called by the portal once the company's stores are stored; the saved store is chosen
        /// again.
        /// </summary>
        public async void LoadStores()
        {
            TurnOffProgressBar();
            // With no company saved, an empty Company is passed in its place.
            _storeList = await DALLocal.GetStores(MainSettings.selectedCompany ?? new Company());
            _loading = true;
            _stores.ItemsSource = _storeList;
            // null when the saved store is not in this list, which leaves no store chosen.
            _stores.SelectedItem = _storeList.FirstOrDefault(p => p.StoreID == MainSettings.selectedStore?.StoreID);
            _loading = false;
        }

        private void Companies_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index comes from clearing the list or from no match.
            if (_loading || _companies.SelectedIndex < 0)
            {
                return;
            }
            try
            {
                _busy.IsRunning = true;
                // The chosen company is passed directly; MainSettings.selectedCompany is not set
                // here, and LoadStores reads that field.
                DependencyService.Get<IWebPortal>().GetStoresForCompany(this, MainSettings.IsBackOffice == true, (Company)_companies.SelectedItem, Url());
            }
            catch (ArgumentException)
            {
                // With no URL set, the stores already held in the local database are shown
                // instead.
                LoadStores();
            }
        }

        private void Stores_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading || _stores.SelectedIndex < 0)
            {
                return;
            }
            // Indexed from _storeList, so it must be the same collection the picker shows.
            MainSettings.selectedStore = _storeList[_stores.SelectedIndex];
            Save();
        }

        private async void BeepType_Clicked(object sender, EventArgs e)
        {
            // Each enum name becomes a row whose Id is its position, e.g. Alarm2 gets Id 2; the
            // saved type is marked Selected.
            var beepTypes = new ObservableCollection<ListItem>(Enum.GetNames(typeof(BeepType)).Select((name, index) =>
                new ListItem { Id = index, VisibleName = name, Selected = index == MainSettings.BeepType }));
            var listPick = new ListPick("Select beep type:", beepTypes, BeepTypeSelected, "", false, false);
            listPick.MakeVolumeVisible();
            await Navigation.PushPopupAsync(listPick);
        }

        private void BeepTypeSelected(ListItem itemSelected, string companyId, bool stopScanning, bool isVon)
        {
            // A null selection leaves the saved beep type as it is.
            if (itemSelected == null)
            {
                return;
            }
            MainSettings.BeepType = itemSelected.Id;
            MainSettings.Save(out string error);
            // The new sound is applied to the scanner right after it is saved.
            DependencyService.Get<IMessage>().UpdateScannerSound(itemSelected.Id);
        }
    }
}
