/*
 * Turns each lottery transaction kind into a compact identifier or a spaced display title, and
 * holds per-instance invoice state. The two static lookups cover the same four kinds in parallel.
 */
using SQLite;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Receiving
{
	public class LotteryInfo
	{
		/// <summary>
		/// Returns an empty string for any kind outside the four listed cases.
		/// </summary>
		public static string GetDBLotteryType(MyLotteryType lotteryType)
		{
			switch (lotteryType)
			{
				case MyLotteryType.Activate:
					return "LotteryActivate";
				case MyLotteryType.Count:
					return "LotteryCount";
				case MyLotteryType.Receiving:
					return "LotteryReceipt";
				case MyLotteryType.Return:
					return "LotteryReturn";
				default:
					return "";
			}
		}
        public static string GetDBLotteryTitle(MyLotteryType lotteryType)
        {
            switch (lotteryType)
            {
                case MyLotteryType.Activate:
                    return "Lottery Activate";
                case MyLotteryType.Count:
                    return "Lottery Count";
                // Receiving maps to "Receipt" wording, matching the identifier "LotteryReceipt"
                // above.
                case MyLotteryType.Receiving:
                    return "Lottery Receipt";
                case MyLotteryType.Return:
                    return "Lottery Return";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Raises change notifications whenever headers are added or removed.
        /// </summary>
        public ObservableCollection<TransactionHeader> _LotteryInvoiceList = new ObservableCollection<TransactionHeader>();
		/// <summary>
		/// Starts at zero until a header ID is assigned.
		/// </summary>
		public int SelectedLotteryTransactionHeaderID = 0;
	}
}
