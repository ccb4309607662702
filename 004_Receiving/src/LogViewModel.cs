using System.Collections.ObjectModel;


using Xamarin.Forms;
using System.Net.Http;
using Xamarin.Essentials;




namespace Receiving
{
    public class LogViewModel : BaseViewModel
    {
        ObservableCollection<Log> _logList; // The log entries in memory
        public ObservableCollection<Log> LogList              // Public property to the log entries for the view
        {
            get { return _logList; }
            set
            {
                // Skips same-reference assignments so the view is only told when a different list
                // object arrives, not when items inside change.
                if (_logList != value)
                {
                    _logList = value;
                    // Name must match the property so bindings refresh.
                    this.NotifyPropertyChanged("LogList");                  // Make sure to update the view to acknowledge the changes
                }
            }
        }
    }
}
