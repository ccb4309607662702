using System.Collections.ObjectModel;

namespace Receiving
{
	/// <summary>
	/// Holds the line items of the invoice shown; like TransactionHeaderViewModel, only replacing the
	/// whole collection raises a change notification.
	/// </summary>
	public class TransactionItemViewModel : BaseViewModel
	{
		private ObservableCollection<TransactionItem> _lineItemList = new ObservableCollection<TransactionItem>();

		public ObservableCollection<TransactionItem> LineItemList { get => _lineItemList; set { if (_lineItemList != value) { _lineItemList = value; NotifyPropertyChanged("LineItemList"); } } }
	}
}
