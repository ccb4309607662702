/*
 * View model holding the list of item package counts, raising change notification when the list is
 * replaced.
 */
using System.Collections.ObjectModel;

namespace Receiving
{
    public class PhysicalCountModel : BaseViewModel
    {
        private ObservableCollection<TransactionItemPkgCount> _countList;

        public ObservableCollection<TransactionItemPkgCount> CountList {
            get => _countList;
            set {
                // Assigning the same collection instance raises no notification.
                if (_countList == value)
                    return;
                _countList = value;
                NotifyPropertyChanged(nameof(CountList));
            }
        }
    }
}
