/*
 * Builds and sends an upload of the device's completed transactions, then deletes locally what was
 * sent. Seven switches drive seven boolean flags; OnAppearing reloads settings, shows only the
 * switches the settings allow and turns every flag on. The upload button disables itself and calls
 * DoUpload, which gathers completed invoices of each flagged kind, with their lines, counts or
 * price changes, into TransactionFamily objects. It serializes them to JSON and hands them,
 * together with this page, to the IWebPortal service. SentInvoices carries the sent families to
 * DeleteInvoicesAfterUpload, which removes them locally, closes the page and re-enables the
 * button.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadForm : ContentPage
    {
        /// <summary>
        /// Each of these seven flags selects one kind of transaction, both for collection and for
        /// deletion after sending. Its switch's Toggled handler writes it, and OnAppearing resets
        /// it to true.
        /// </summary>
        public bool UploadPriceChange { get; set; }

        public bool UploadPurchase { get; set; }

        public bool UploadPhysicalCount { get; set; }

        public bool UploadLotteryReceiving { get; set; }

        public bool UploadLotteryActivation { get; set; }

        public bool UploadLotteryCount { get; set; }

        public bool UploadLotteryReturn { get; set; }

        // The invoices of the upload in progress; only these are deleted once it succeeds.
        ObservableCollection<TransactionFamily> SentInvoices = new ObservableCollection<TransactionFamily>();

        //--------------------------------------------------------------
        public UploadForm()
        {
            InitializeComponent();
        }
        //--------------------------------------------------------------
        protected override void OnAppearing()
        {
            // Settings are reread every time the page appears, so the visibility and enabled rules
            // below use current values.
            MainSettings.CurrentSettings = AppSettings.GetSettings();

            // The price change prompt and switch are shown only if the settings allow item price
            // changes.
            PriceChangePrompt.IsVisible = PriceChangeSwitch.IsVisible = MainSettings.CurrentSettings.AllowItemPriceChange;

            //--- LOTTERY

            LotteryReceivingPrompt.IsVisible = LotteryReceivingSwitch.IsVisible =
                LotteryActivationPrompt.IsVisible = LotteryActivationSwitch.IsVisible =
                    LotteryCountPrompt.IsVisible = LotteryCountSwitch.IsVisible =
                        LotteryReturnPrompt.IsVisible = LotteryReturnSwitch.IsVisible = MainSettings.CurrentSettings.LotteryEnabled;

            // Outside this branch neither IsEnabled below is assigned here, so the activation and
            // count switches keep whatever enabled state they already had.
            if (MainSettings.CurrentSettings.LotteryEnabled && MainSettings.CurrentSettings.LotteryActivateOnReceipt)
            {
                // Inside this branch LotteryActivateOnReceipt is true, so the negation is always
                // false and the activation prompt and switch are always disabled here.
                LotteryActivationPrompt.IsEnabled = LotteryActivationSwitch.IsEnabled = !MainSettings.CurrentSettings.LotteryActivateOnReceipt;
                // With activation disabled, the count prompt and switch are enabled only if the
                // count setting is on.
                LotteryCountPrompt.IsEnabled = LotteryCountSwitch.IsEnabled = MainSettings.CurrentSettings.LotteryCountEnabled;
            }

            // Every flag starts true on each appearance, including flags whose switches are hidden
            // or disabled, so those kinds are still collected and deleted.
            UploadPurchase = UploadPriceChange = UploadPhysicalCount = UploadLotteryReceiving = UploadLotteryActivation = UploadLotteryCount = UploadLotteryReturn = true;

            // The switches are set to match the flags. Because every flag was just set true, any
            // Toggled event this raises writes true back and leaves the flags unchanged.
            LotteryReceivingSwitch.IsToggled = UploadLotteryReceiving;

            LotteryActivationSwitch.IsToggled = UploadLotteryActivation;

            LotteryCountSwitch.IsToggled = UploadLotteryCount;

            LotteryReturnSwitch.IsToggled = UploadLotteryReturn;

            PriceChangeSwitch.IsToggled = UploadPriceChange;

            PurchasesSwitch.IsToggled = UploadPurchase;

            PhysicalCountSwitch.IsToggled = UploadPhysicalCount;

            base.OnAppearing();
        }
        //--------------------------------------------------------------
        protected override bool OnBackButtonPressed()
        {
            // The pop is started without waiting, and the press is reported handled so the system
            // does not pop again.
            Navigation.PopModalAsync();
            return true;
        }
        //--------------------------------------------------------------
        private void AddToInvoices(string transactionType, ref ObservableCollection<TransactionFamily> invoiceFamilyList)
        {
            string message;

            // Only invoices the local store returns as complete for this transaction type are
            // read. The message output is not examined.
            ObservableCollection<TransactionHeader> headers = DALLocal.GetAllCompleteInvoices(out message, transactionType);

            if (headers.Any())
            {
                foreach (TransactionHeader a in headers)
                {
                    TransactionFamily family = new TransactionFamily();
                    // Only Items is filled for these kinds. Counts and PriceChanges are left
                    // unset, unlike the physical count and price change families built in
                    // DoUpload.
                    family.Items = new ObservableCollection<TransactionItem>();
                    family.FamilyTransactionHeader = a;

                    // line items for this invoice:
                    ObservableCollection<TransactionItem> items = DALLocal.GetLineItemsForInvoice(out message, a.HeaderId, true);

                    foreach (TransactionItem i in items) { family.Items.Add(i); }

                    // An invoice with no line items is dropped here, so it is neither sent nor
                    // deleted afterwards.
                    if (family.Items.Count > 0) { invoiceFamilyList.Add(family); }
                }
            }
        }

        //--------------------------------------------------------------
        private void DoUpload()
        {
            // If all seven flags are off, nothing is collected, and the final else shows "Nothing
            // to upload." and re-enables the button.
            if (UploadPriceChange || UploadPurchase || UploadPhysicalCount || UploadLotteryActivation || UploadLotteryReceiving || UploadLotteryCount || UploadLotteryReturn)
            {
                // The temp database is deleted before any invoice is read. An exception there
                // falls to the outer catch like any collection failure.
                try
                {
                    //----- Deletes the Temp Database
                    DALTemp.DeleteTempDb();

                    string message;

                    //------ Collect all invoices into single array
                    ObservableCollection<TransactionFamily> invoiceFamilyList = new ObservableCollection<TransactionFamily>();

                    // Families are appended in a fixed order (purchases, the four lottery kinds,
                    // physical counts, then price changes), and the JSON array keeps that order.
                    // For example, two complete purchases, one with no lines, plus one physical
                    // count with three counts give a list of two families.
                    if (UploadPurchase) { AddToInvoices("Purchase", ref invoiceFamilyList); }

                    // Lottery type strings come from LotteryInfo.GetDBLotteryType, the same calls
                    // DeleteInvoicesAfterUpload compares against. Both sides therefore depend on
                    // each MyLotteryType mapping to the same string.
                    if (UploadLotteryReceiving) { AddToInvoices(LotteryInfo.GetDBLotteryType(MyLotteryType.Receiving), ref invoiceFamilyList); }

                    if (UploadLotteryActivation) { AddToInvoices(LotteryInfo.GetDBLotteryType(MyLotteryType.Activate), ref invoiceFamilyList); }

                    if (UploadLotteryCount) { AddToInvoices(LotteryInfo.GetDBLotteryType(MyLotteryType.Count), ref invoiceFamilyList); }

                    if (UploadLotteryReturn) { AddToInvoices(LotteryInfo.GetDBLotteryType(MyLotteryType.Return), ref invoiceFamilyList); }

                    if (UploadPhysicalCount)
                    {
                        // Received:
                        ObservableCollection<TransactionHeader> headers = DALLocal.GetAllCompleteInvoices(out message, "PhysicalCount");
                        foreach (TransactionHeader a in headers)
                        {
                            TransactionFamily family = new TransactionFamily();
                            // Physical count families carry their data in Counts rather than
                            // Items.
                            family.Counts = new ObservableCollection<TransactionItemPkgCount>();

                            ObservableCollection<TransactionItemPkgCount> counts = DALLocal.GetCountsForInvoice(out message, a.HeaderId, true);

                            family.FamilyTransactionHeader = a;

                            foreach (TransactionItemPkgCount i in counts) { family.Counts.Add(i); }

                            // As with line items, an invoice with no counts is skipped.
                            if (family.Counts.Count > 0) { invoiceFamilyList.Add(family); }
                        }
                    }

                    if (UploadPriceChange)
                    {
                        // Price Changes:
                        ObservableCollection<TransactionHeader> headers = DALLocal.GetAllCompleteInvoices(out message, "PriceChange");
                        foreach (TransactionHeader a in headers)
                        {
                            TransactionFamily family = new TransactionFamily();
                            // Price change families carry their data in PriceChanges.
                            // GetPriceChangesForInvoice is called without the third argument that
                            // the items and counts queries pass.
                            family.PriceChanges = new ObservableCollection<TransactionPriceChange>();

                            ObservableCollection<TransactionPriceChange> counts = DALLocal.GetPriceChangesForInvoice(out message, a.HeaderId);

                            family.FamilyTransactionHeader = a;

                            foreach (TransactionPriceChange i in counts) { family.PriceChanges.Add(i); }

                            if (family.PriceChanges.Count > 0) { invoiceFamilyList.Add(family); }
                        }
                    }

                    // invoiceFamilyList is created above and is never null here, so only its count
                    // decides. An empty list gets the same "Nothing to upload." message as having
                    // all switches off.
                    if (invoiceFamilyList != null && invoiceFamilyList.Count > 0)
                    {
                        //-- Serialize the Invoice Array 
                        string invoicesJSON;
                        try
                        {
                            // The whole list is serialized in one call, so a single failure stops
                            // the entire upload. The catch logs, alerts, re-enables the button and
                            // returns before anything is sent.
                            invoicesJSON = JsonConvert.SerializeObject(invoiceFamilyList);
                        }
                        catch (Exception e)
                        {
                            // Logging runs on a pool thread and is not awaited, so the alert and
                            // the return do not wait for it.
                            Task.Run(async () => { await DALLocal.Log("Error serializing Transactions for Upload " + e.Message, e.StackTrace); });
                            DependencyService.Get<IMessage>().ShortAlert("Error Serializing Transactions for upload.");
                            AfterUpload();
                            return;
                        }

                        // The flag is true only when IsBackOffice equals true; any other value
                        // gives false.
                        bool ForceLastSyncUpdate = MainSettings.IsBackOffice == true ? true : false;

                        // Settings are loaded just before sending, so the URL, company and store
                        // passed below are read after this load. Its message output is not
                        // checked.
                        MainSettings.Load(out message);

                        
                        try
                        {
                            // SentInvoices is replaced before the send starts, so
                            // DeleteInvoicesAfterUpload later works from this list rather than
                            // from a fresh read of the store.
                            SentInvoices = invoiceFamilyList;
                            // The page itself goes to the portal service along with the JSON, the
                            // URL after FixUrl, the back office flag, and the selected company and
                            // store IDs. On this success path DoUpload does not re-enable the
                            // button.
                            DependencyService.Get<IWebPortal>().SendTransactionsToWebService(this, MainSettings.FixUrl(MainSettings.WebServiceUrl), invoicesJSON,
                                ForceLastSyncUpdate, MainSettings.selectedCompany.CompanyId, MainSettings.selectedStore.StoreID);
                        }
                        catch (Exception e)
                        {
                            // A failure to send is logged and shown, and the button is enabled again.
                            Task.Run(async () => { await DALLocal.Log("Error serializing Sending Transactions for Upload " + e.Message, e.StackTrace); });
                            DependencyService.Get<IMessage>().ShortAlert("Error Sending Transactions for upload " + e.Message);
                            AfterUpload();
                        }
                    }
                    else { DependencyService.Get<IMessage>().ShortAlert("Nothing to upload."); AfterUpload(); }

                }
                catch (Exception e)
                {
                    // Any failure while collecting is logged and shown, and the button is enabled again.
                    Task.Run(async () => { await DALLocal.Log("Error with Upload " + e.Message, e.StackTrace); });
                    DependencyService.Get<IMessage>().ShortAlert("Error with Upload " + e.Message);
                    AfterUpload();
                    return;
                }
            } else { DependencyService.Get<IMessage>().ShortAlert("Nothing to upload."); AfterUpload(); }

        }
        //--------------------------------------------------------------
        public void DeleteInvoicesAfterUpload()
        {
            // The results of the deletions are written to message and are never checked.
            string message;
            // Only the invoices that were sent are removed, not ones completed, or of a kind
            // switched on, while the upload ran, nor ones skipped during collection for having no
            // lines.
            ObservableCollection<TransactionHeader> headers = new ObservableCollection<TransactionHeader>(SentInvoices.Select(f => f.FamilyTransactionHeader));

            try
            {
                // A sent header is deleted only if the flag for its type is set when this method
                // runs. The flag's value when the upload started does not count.
                if (headers != null)
                {
                    // Price Changes
                    if (UploadPriceChange) {
                        foreach (TransactionHeader t in headers)
                        {
                            if (t.TransactionType == "PriceChange")
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }

                    // Purchase
                    if (UploadPurchase)
                    {
                        foreach (TransactionHeader t in headers)
                        {
                            if (t.TransactionType == "Purchase")
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }

                    // Physical Counts
                    if (UploadPhysicalCount)
                    {
                        foreach (TransactionHeader t in headers)
                        {
                            if (t.TransactionType == "PhysicalCount")
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }


                    // Lottery Receiving
                    if (UploadLotteryReceiving)
                    {
                        foreach (TransactionHeader t in headers)
                        {
                            // This comparison must produce the same string that DoUpload passed to
                            // AddToInvoices for lottery receiving; otherwise sent receiving
                            // invoices stay in the store.
                            if (t.TransactionType == LotteryInfo.GetDBLotteryType(MyLotteryType.Receiving))
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }

                    // Lottery Activation
                    if (UploadLotteryActivation)
                    {
                        foreach (TransactionHeader t in headers)
                        {
                            if (t.TransactionType == LotteryInfo.GetDBLotteryType(MyLotteryType.Activate))
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }

                    // Lottery Count
                    if (UploadLotteryCount)
                    {
                        foreach (TransactionHeader t in headers)
                        {
                            if (t.TransactionType == LotteryInfo.GetDBLotteryType(MyLotteryType.Count))
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }


                    // Lottery Return
                    if (UploadLotteryReturn)
                    {
                        foreach (TransactionHeader t in headers)
                        {
                            if (t.TransactionType == LotteryInfo.GetDBLotteryType(MyLotteryType.Return))
                            {
                                DALLocal.DeleteTransactionAndChildren(out message, t.HeaderId);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Any exception in the deletions above ends the remaining ones and is discarded.
                // This finally still starts closing the page without awaiting it and re-enables
                // the upload button.
                Navigation.PopModalAsync();

                AfterUpload();
            }
        }
        //---------------------------------------------------------------------------------
        public void AfterUpload()
        {
            // Nothing else in this class enables the upload button. Every DoUpload path that ends
            // without sending comes here, as does the end of DeleteInvoicesAfterUpload.
            UploadButton.IsEnabled = true;
        }

        //-------------------------------------------------------------------------
        // EVENTS
        //-------------------------------------------------------------------------
        private void UploadButton_Clicked(object sender, EventArgs e)
        {
            // DoUpload re-enables the button itself after "Nothing to upload" and after errors, the
            // portal through AfterUpload once the upload ends.
            UploadButton.IsEnabled = false;

            // DoUpload runs synchronously in the click handler, so collection and serialization
            // finish, or fail, before the handler returns.
            DoUpload();
        }
        //--------------------------------------------------------------
        private void PriceChangeSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // The Toggled handlers only copy the switch's new value into its flag. DoUpload reads
            // the flag when collecting, and DeleteInvoicesAfterUpload reads it again when
            // deleting.
            UploadPriceChange = e.Value;
        }
        //--------------------------------------------------------------
        private void PurchasesSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            UploadPurchase = e.Value;
        }
        //--------------------------------------------------------------
        private void PhysicalCountSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            UploadPhysicalCount = e.Value;
        }
        //--------------------------------------------------------------
        private void LotteryReceivingSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            UploadLotteryReceiving = e.Value;
        }
        //--------------------------------------------------------------
        private void LotteryActivationSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            UploadLotteryActivation = e.Value;
        }
        //--------------------------------------------------------------
        private void LotteryCountSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            UploadLotteryCount = e.Value;
        }
        //--------------------------------------------------------------
        private void LotteryReturnSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            UploadLotteryReturn = e.Value;
        }
    }
}
