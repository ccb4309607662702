/*
 * A popup that starts a data refresh through the platform IWebPortal service, shows its progress,
 * and then, on the Completed button, checks the app's version against the web service's version
 * before applying settings. When it appears, it first checks that a web URL and a company are set;
 * if reading either throws, it shows a short alert and stops. Otherwise it reveals the progress
 * controls and passes itself to StartRefresh. This page's public UpdateProgress, ChangeTextToOK,
 * HideProgress and SetStatus methods then drive the display. The MenuPage given to the constructor
 * is kept so its lottery button can be updated once settings load.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Receiving.Pages;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;

namespace Receiving.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressBar : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The menu page whose LotteryButton visibility is set from the loaded settings when the
        /// versions match.
        /// </summary>
        private MenuPage Caller;

        public ProgressBar(MenuPage caller)
        {
            Caller = caller;
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DoRefreshMaster();
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopPopupAsync();
            return true;
        }

        public void DoRefreshMaster()
        {
            //---Check will secure data have been set --->
            string ErrorMsg;
            // The error text from Load is not inspected; only the two reads below decide whether
            // the refresh goes ahead.
            MainSettings.Load(out ErrorMsg);
            string fixedUrl;
            try               
            {
                fixedUrl = MainSettings.FixUrl(MainSettings.WebServiceUrl);
            }
            catch (Exception )
            {
                DependencyService.Get<IMessage>().ShortAlert("A web url must be selected before this option can be selected. ");
                return;
            }
            string companyid;
            try
            {
                companyid = MainSettings.selectedCompany.CompanyId;
            }
            catch (Exception )
            {
                DependencyService.Get<IMessage>().ShortAlert("A company must be selected before this option can be selected. ");
                return;
            }
            bool isBackoffice = MainSettings.IsBackOffice == true ? true : false;
            //<---Check will secure data have been set ---

            progressbar.IsVisible = progressNumber.IsVisible = true;
            DependencyService.Get<IWebPortal>().StartRefresh(this, fixedUrl, companyid, isBackoffice,MainSettings.selectedStore.StoreID);
        }
        public void UpdateProgress(double position, double filesize)
        {
            try
            {
                double number;
                // A position of zero or less, or a file size of zero or less, gives 0, so there is
                // no division by zero; position 250 of 1000 gives 0.25, a quarter-filled bar and
                // "25%".
                if (position > 0)
                {
                    try
                    {
                         number = filesize > 0 ? position / filesize : 0;
                    }
                    catch (Exception)
                    {
                        number = 0;
                    }
                }
                else
                {
                    number = 0;
                }
                progressbar.Progress = number;
                // Convert.ToInt32 rounds halves to even, so a fraction of 0.125 gives 12.5 and
                // shows "12%".
                int v2 = Convert.ToInt32(number * 100);
                progressNumber.Text = (v2).ToString() + "%";
            }
            catch (Exception e)
            {
                // The log write runs on a background task that is not awaited, so this method
                // returns without waiting for it.
                Task.Run(async () => {
                    await DALLocal.Log("error updating progress", e.StackTrace);
                });
            }
        }

        public void HideProgress() {
            progressbar.IsVisible = progressNumber.IsVisible = false;
        }

        public void ChangeTextToOK()
        {
            progressNumber.Text = "100%";
            Completed.Text = "Ok";
        }
        void Completed_Clicked(object sender, EventArgs e)
        {
            //do version check first and then set new settings
            string ver = DependencyService.Get<IMessage>().GetVersion();
            decimal d_ver;
            try
            {
                d_ver = Convert.ToDecimal(ver);
            }
            catch (Exception)
            {
                // An unparsable app version becomes 0, which cannot match below because a match
                // also needs a nonzero service version.
                d_ver = 0;
            }
            string msg;
            decimal serviceVersion = MasterDAL.GetVersion(out msg);

            // Only an exact, nonzero version match reloads the settings and closes the popup.
            if ((serviceVersion == d_ver) && (serviceVersion != 0))
            {
                //---Configure settings --->
                MainSettings.CurrentSettings = AppSettings.GetSettings();
                Caller.LotteryButton.IsVisible = MainSettings.CurrentSettings.LotteryEnabled;
                this.Navigation.PopPopupAsync();
                return;
                //<---Configure settings ---
            }
            else
            {
                if (serviceVersion != d_ver || serviceVersion == 0)
                {
                    // A nonzero service version here means the versions differ, so the
                    // IncorrectVersion page is pushed; a zero service version is reported as a
                    // failed download.
                    if (serviceVersion != 0)
                    {
                        IncorrectVersion page = new IncorrectVersion();
                        this.Navigation.PopPopupAsync();
                        this.Navigation.PushAsync(page);
                    }
                    else
                    {
                        SetStatus("Download Failed");
                        this.Navigation.PopPopupAsync();
                    }
            }
            }
        }
        public void SetStatus(string text)
        {
            Status.Text = text;
        }
    }
}
