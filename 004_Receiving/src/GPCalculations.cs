using System;

namespace Receiving
{
    /// <summary>
    /// Gross profit as a percentage of retail, rounded to two places; a zero retail gives 0.
    /// </summary>
    public static class GPCalculations
    {
        /// <summary>
        /// cost is per purchase unit and price per selling unit, so the retail of a purchase unit
        /// is price × purchaseQty / sellQty (a zero sellQty counts as 1); deferred rebates lower
        /// the cost. Example: cost 9.00 for 12, price 1.00 each gives 25%.
        /// </summary>
        public static decimal CalculateGP(decimal purchaseQty, decimal sellQty, decimal cost, decimal deferredRebates, decimal price)
        {
            decimal retail = price * purchaseQty / (sellQty == 0 ? 1 : sellQty);
            return SimpleCalculateGP(cost - deferredRebates, retail);
        }

        public static decimal SimpleCalculateGP(decimal cost, decimal price)
        {
            if (price == 0)
            {
                return 0;
            }
            return Math.Round((price - cost) / price * 100, 2);
        }

        public static string SimpleCalculateGPString(decimal cost, decimal price)
        {
            return SimpleCalculateGP(cost, price).ToString("F2");
        }
    }
}
