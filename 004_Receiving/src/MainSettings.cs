using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Receiving;
using Xamarin.Forms;

/// <summary>
/// The device settings. Every public static field but CurrentSettings is kept as JSON in the
/// settings file through IMessage; CurrentSettings is reloaded from the master and never saved.
/// </summary>
public static class MainSettings
{
    /// <summary>
    /// In the order of ScannerClass.ScannerStateType, so the two convert by value.
    /// </summary>
    public enum ScannerStateType
    {
        Off,
        VendorListPick,
        Inquiry,
        PhysicalCount,
        LineItemDetail,
        LineItemList,
        SimplePhysicalCount,
        LotteryReceiving
    }

    public static Settings CurrentSettings;

    public static string WebServiceUrl;
    public static Company selectedCompany;
    public static int selectedCompanyIndex;
    public static Store selectedStore;
    public static bool? IsBackOffice;
    public static bool AllScans;
    public static string BlueToothPrinterSelected;
    // The error sound's volume, the player's own 0.5 until one is chosen.
    public static double Volume = 0.5;
    public static int BeepType;
    public static string SelectedVendor;

    private static IEnumerable<FieldInfo> SavedFields
    {
        get { return typeof(MainSettings).GetFields(BindingFlags.Public | BindingFlags.Static).Where(p => p.Name != nameof(CurrentSettings)); }
    }

    /// <summary>
    /// A missing or unreadable file leaves the values as they are, with the reason in errorMessage.
    /// </summary>
    public static void Load(out string errorMessage)
    {
        try
        {
            string json;
            if (!DependencyService.Get<IMessage>().ReadSettings(out json) || string.IsNullOrWhiteSpace(json))
            {
                errorMessage = "No settings saved";
                return;
            }
            JObject values = JObject.Parse(json);
            foreach (var field in SavedFields)
            {
                if (values[field.Name] != null)
                {
                    field.SetValue(null, values[field.Name].ToObject(field.FieldType));
                }
            }
            errorMessage = "";
        }
        catch (Exception e)
        {
            errorMessage = e.Message;
        }
    }

    public static bool Save(out string errorMessage)
    {
        try
        {
            string json = JsonConvert.SerializeObject(SavedFields.ToDictionary(p => p.Name, p => p.GetValue(null)));
            errorMessage = "";
            return DependencyService.Get<IMessage>().WriteSettings(json);
        }
        catch (Exception e)
        {
            errorMessage = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Throws when no URL is set; adds http:// when the URL has no scheme.
    /// </summary>
    public static string FixUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            throw new ArgumentException("No web service url is set");
        }
        url = url.Trim();
        return url.Contains("://") ? url : "http://" + url;
    }
}
