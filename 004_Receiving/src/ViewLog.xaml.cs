/*
 * Shows the locally stored log as a list loaded once, when the page is built, from DALLocal.GetLog
 * and bound to LogItemView. Clearing empties both the bound list and the local store, and tapping
 * an entry opens a modal page with that entry's stack trace.
 */
#region

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace Receiving
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ViewLog : ContentPage
    {
        public LogViewModel LogList = new LogViewModel();

        public ViewLog()
        {
            InitializeComponent();
            LogList.LogList = DALLocal.GetLog(out string temp1);
            LogItemView.ItemsSource = LogList.LogList;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void ClearButton_OnClicked(object sender, EventArgs e)
        {
            LogList.LogList.Clear();
            DALLocal.ClearLog();
            LogItemView.ItemsSource = LogList.LogList;
        }

        private void LogItemView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast to Log because the list is bound to entries loaded from
            // DALLocal.GetLog.
            LogDetail logDetailPage = new LogDetail(((Log)e.Item).StackTrace);
            Navigation.PushModalAsync(logDetailPage);
        }
    }
}
