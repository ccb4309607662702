/*
 * Holds a bindable list of transaction headers; assigning a different collection raises a change
 * notification for InvoiceList.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Receiving
{
	public class TransactionHeaderViewModel : BaseViewModel
	{
		private ObservableCollection<TransactionHeader> _invoiceList;

		public ObservableCollection<TransactionHeader> InvoiceList { get => _invoiceList; set { if (_invoiceList != value) { _invoiceList = value; NotifyPropertyChanged("InvoiceList"); } } }

		/// <summary>
		/// InvoiceList stays null until a caller assigns it.
		/// </summary>
		public TransactionHeaderViewModel()
		{

		}
	}
}
