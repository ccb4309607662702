/*
 * Groups one transaction header with its items, package counts and price changes; every field
 * starts null until a caller assigns it.
 */
using System.Collections.ObjectModel;

namespace Receiving
{
    public class TransactionFamily
    {
        public TransactionHeader FamilyTransactionHeader;
        public ObservableCollection<TransactionItem> Items;
        public ObservableCollection<TransactionItemPkgCount> Counts;
        public ObservableCollection<TransactionPriceChange> PriceChanges;
    }
}
