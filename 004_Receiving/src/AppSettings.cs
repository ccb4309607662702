namespace Receiving
{
    public static class AppSettings
    {
        /// <summary>
        /// Returns the stored settings, or fresh defaults when none are stored; the defaults are
        /// never saved here.
        /// </summary>
        public static Settings GetSettings()
        // app settings are returned
        {
            Settings settings = MasterDAL.GetSettings();
            if (settings == null)
            { // create new settings, cause none available
                // Defaults: lottery on but not activated on receipt, no cost or price edits,
                // invoice total optional.
                settings = new Settings();
                settings.InvoiceTotalRequired = false;
                settings.AllowItemCostChange = false;
                settings.AllowItemPriceChange = false;
                settings.LotteryEnabled = true;
                settings.LotteryActivateOnReceipt = false;
                return settings;
            }
            else
                return settings; // if record found return it
        }
    }
}
