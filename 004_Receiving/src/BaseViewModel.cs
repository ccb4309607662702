using System.ComponentModel;

namespace Receiving
{
    /// <summary>
    /// Change notification for the models and tables; it has no public properties, so it adds no
    /// columns or JSON fields.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
