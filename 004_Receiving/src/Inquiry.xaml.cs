/*
 * Runs an item inquiry screen: a barcode from the scanner (SetScanData) or typed in (StartScan)
 * reaches FinishScan, which looks up the matching item packages, lets PickItemToShow choose one
 * and has ShowLocalItem fill the labels with cost, price, package, selling quantity and gross
 * profit. When several active packages share a barcode, the static CachedItems list holds them,
 * and scanning the same barcode again or tapping rotates to the next one. When price changes are
 * allowed, the price entry is editable. HandlePriceChange saves an edited price as a
 * TransactionPriceChange under a "PriceChange" transaction header, both before the next lookup
 * replaces the item and when the page disappears. InquiryStart rebuilds the page each time it
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Receiving.Controls;
using Receiving.Pages;
using Receiving.Popups;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inquiry : ScanPage
    {
        /// <summary>
        /// The package currently on screen, and the item HandlePriceChange saves an edited price
        /// for; FinishScan sets it to null when a barcode has no match.
        /// </summary>
        private ItemPkg LocalItem = new ItemPkg();
        private FindPopup findPopup;
        /// <summary>
        /// Header that price changes are filed under, refreshed by GetPriceChangeInvoice on every
        /// save.
        /// </summary>
        private int SelectedTransactionHeaderID;
        /// <summary>
        /// Set by HandleBarcodeSelected from the list popup and matched by PickBarcode against
        /// package IDs; a null selection leaves the previous value in place.
        /// </summary>
        private ListItem ItemSelected;
        private ObservableCollection<TransactionHeader> _invoiceList = new ObservableCollection<TransactionHeader>();
        /// <summary>
        /// Static, so the rotation of same-barcode packages outlives this page instance; it is
        /// cleared whenever a lookup finds one match or none.
        /// </summary>
        private static List<ItemPkg> CachedItems = new List<ItemPkg>();

        public Inquiry()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Saves any edited price for the item still shown before the new barcode replaces it,
        /// because HandlePriceChange reads BarcodeFinished and LocalItem.
        /// </summary>
        protected override void SetScanData(string barcode)
        {
            HandlePriceChange();

            BarcodeFinished.Text = barcode;
            FinishScan();
        }

        protected override void OnAppearing()
        {
            DestinationType = MainSettings.ScannerStateType.Inquiry;
            // The settings load and InquiryStart run on every appearance, so returning to the page
            // rebuilds the controls and shows the blank initial state.
            base.OnAppearing();
            string SettingsMess;
            MainSettings.Load(out SettingsMess);
            InquiryStart();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back handling from also running; the modal pop is
            // started without awaiting it.
            Navigation.PopModalAsync();
            return true;
        }

        protected override void OnDisappearing()
        {
            // An edited price not yet saved by a later scan is saved here before the page goes
            // away, and only then is the scanner switched off.
            HandlePriceChange();
            base.OnDisappearing();
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
        }

        /// <summary>
        /// Finds the header to file a price change under: if exactly one "PriceChange" invoice
        /// exists it is used; otherwise a new completed header with empty vendor fields is
        /// inserted, the list is reloaded and its first entry is taken.
        /// </summary>
        private int GetPriceChangeInvoice(string itemPkgId)
        {
            string SelectAllMess;
            _invoiceList = DALLocal.GetAllInvoices(out SelectAllMess, "PriceChange");
            //use if only one invoice is allowed at a time
            if (_invoiceList.Count == 1)
            {
                SelectedTransactionHeaderID = _invoiceList[0].HeaderId;
            }
            else
            {
                TransactionHeader hdr = new TransactionHeader();
                hdr.TransactionType = "PriceChange";
                hdr.TransactionComplete = true;
                hdr.DateEntered = DateTime.Now.ToString();
                hdr.VendorID = "";
                hdr.VendorName = "";

                string Message;
                DALLocal.InsertUpdateInvoice(out Message, hdr);
                _invoiceList = DALLocal.GetAllInvoices(out SelectAllMess, "PriceChange");
                SelectedTransactionHeaderID = _invoiceList[0].HeaderId;
            }
            return SelectedTransactionHeaderID;
        }


        /// <summary>
        /// Saves a price change only when a barcode has been looked up, the price entry is visible
        /// (price changes allowed) and its text differs from the read-only price. ShowLocalItem
        /// sets both texts to the same value, so only a user edit triggers a save.
        /// </summary>
        private void HandlePriceChange()
        {
            if (BarcodeFinished != null && !String.IsNullOrEmpty(BarcodeFinished.Text)) if (PriceWrite.IsVisible)
                {
                    if (PriceWrite.Text != PriceRead.Text)
                    {
                        TransactionPriceChange priceChange = new TransactionPriceChange();
                        priceChange.ItemPkgID = LocalItem.ItemPkgID;
                        // The header is fetched, or created, before the price is parsed, so text
                        // that fails to parse still leaves a header behind, but no price change
                        // row.
                        priceChange.HeaderId = GetPriceChangeInvoice(priceChange.ItemPkgID);
                        try
                        {
                            // Text that does not parse as a decimal under the current culture
                            // throws here, and the catch drops the save without any message.
                            priceChange.Price = Convert.ToDecimal(PriceWrite.Text);
                            string Message;
                            DALLocal.InsertUpdatePriceChange(out Message, priceChange.HeaderId, priceChange);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
        }

        /// <summary>
        /// Rebuilds the whole XAML tree, so every control value from an earlier visit is reset
        /// before the initial hidden state is applied.
        /// </summary>
        public void InquiryStart()
        {
            // Each rebuild registers its names again, so it needs a fresh name scope.
            SetValue(Xamarin.Forms.Internals.NameScope.NameScopeProperty, new Xamarin.Forms.Internals.NameScope());
            InitializeComponent();

            SetInitialState();
            string SettingsMess;
            MainSettings.Load(out SettingsMess);
            MainSettings.CurrentSettings = AppSettings.GetSettings();
            BindingContext = LocalItem;
            MoreToView.IsVisible = false;
        }

        /// <summary>
        /// Hides all item details, leaving only the barcode entry and status; used both at start
        /// and when a lookup finds nothing usable.
        /// </summary>
        private void SetInitialState()
        {
            NamePrompt.IsVisible = false;
            CatPrompt.IsVisible = false;
            PriceWrite.IsVisible = false;
            CostLabel.IsVisible = false;
            PriceRead.IsVisible = false;
            PriceLabel.IsVisible = false;
            Cost.IsVisible = false;
            PackageLabel.IsVisible = false;
            Package.IsVisible = false;
            SellingQtyLabel.IsVisible = false;
            SellingQty.IsVisible = false;
            GPLabel.IsVisible = GP.IsVisible = false;
            PrintButton.IsVisible = false;
        }

        /// <summary>
        /// Reloads settings on every shown item, so a change to AllowItemPriceChange or the
        /// selected printer takes effect on the next scan.
        /// </summary>
        private void SetEditState()
        {
            MainSettings.CurrentSettings = AppSettings.GetSettings();

            NamePrompt.IsVisible = true;
            CatPrompt.IsVisible = true;
            CostLabel.IsVisible = true;
            PriceLabel.IsVisible = true;
            Cost.IsVisible = true;
            PackageLabel.IsVisible = true;
            Package.IsVisible = true;
            SellingQtyLabel.IsVisible = true;
            SellingQty.IsVisible = true;
            GPLabel.IsVisible = GP.IsVisible = true;
            if (String.IsNullOrEmpty(MainSettings.BlueToothPrinterSelected))
            {
                PrintButton.IsVisible = false;
            }
            else
            {
                // GPLabel was made visible just above, so this shows the print button whenever a
                // Bluetooth printer is selected.
                PrintButton.IsVisible = GPLabel.IsVisible;
            }

            // Exactly one of the two price controls is visible, and HandlePriceChange keys off
            // PriceWrite's visibility to decide whether edits are saved.
            if (MainSettings.CurrentSettings.AllowItemPriceChange)
            {
                PriceRead.IsVisible = false;
                PriceWrite.IsVisible = true;
                PriceWrite.IsEnabled = true;
            }
            else
            {
                PriceRead.IsVisible = true;
                PriceWrite.IsVisible = false;
            }
        }

        public void Closing(Button sourceButton)
        {
            ReturnFocus();
        }

        public void ReturnFocus()
        {
        }

        /// <summary>
        /// Runs a lookup for text supplied from outside the scanner, such as the find popup, after
        /// restoring the inquiry scanner destination.
        /// </summary>
        public void HandleFindCommand(string dataToFind)
        {
            DestinationType = MainSettings.ScannerStateType.Inquiry;
            BarcodeScanned.Text = dataToFind;
            StartScan(BarcodeScanned.Text);
        }

        /// <summary>
        /// Moves the first cached package to the end, so index 0 becomes the next one; for example
        /// [A,B,C] becomes [B,C,A]. The list must not be empty, or index 0 throws.
        /// </summary>
        private void RotateList()
        {
            var temp = CachedItems[0];
            CachedItems.RemoveAt(0);
            CachedItems.Add(temp);
        }

        /// <summary>
        /// Trims the finished barcode and, when it is not empty, looks it up and shows the result.
        /// It always clears and refocuses the scan entry so the next scan starts fresh.
        /// </summary>
        private async void FinishScan()
        {
            if (BarcodeFinished.Text != null)
            {
                BarcodeFinished.Text = BarcodeFinished.Text.Trim();
            }

            if (!String.IsNullOrEmpty(BarcodeFinished.Text))
            {
                List<ItemPkg> itemsFound = MasterDAL.ItemPkgsByBarcode(BarcodeFinished.Text);
                if (itemsFound != null && itemsFound.Count() > 0)
                {
                    LocalItem = PickItemToShow(itemsFound);
                }
                else
                {
                    // No match: the rotation cache and the "more" indicator are reset, and the
                    // null item makes ShowLocalItem show the not-in-pricebook state.
                    CachedItems.Clear();
                    MoreToView.IsVisible = false;
                    LocalItem = null;
                }

                ShowLocalItem();
            }

            BarcodeScanned.Text = "";
            BarcodeScanned.Focus();
        }

        /// <summary>
        /// Offers the packages in a selection popup and returns the one whose ID matches
        /// ItemSelected. It returns null if nothing matching has been selected by the time the
        /// search runs.
        /// </summary>
        private async Task<ItemPkg> PickBarcode(List<ItemPkg> itemsFound)
        {
            if (itemsFound != null)
            {
                ObservableCollection<ListItem> listItems = new ObservableCollection<ListItem>();
                foreach (ItemPkg itemPkg in itemsFound)
                {
                    ListItem item = new ListItem();
                    item.VisibleName = itemPkg.Name;
                    item.GuidID = itemPkg.ItemPkgID;
                    listItems.Add(item);
                }

                ListPick listPickPopup = new ListPick("Select item:", listItems,
                    this.HandleBarcodeSelected, "", true, false);

                await Navigation.PushPopupAsync(listPickPopup);

                foreach (ItemPkg rec in itemsFound)
                {
                    if (ItemSelected != null && rec.ItemPkgID == ItemSelected.GuidID)
                    {
                        return rec;
                    }
                }
            }

            return null;
        }

        private void HandleBarcodeSelected(ListItem itemSelected, string CompanyId, bool stopScanning, bool isVon)
        {
            if (itemSelected != null)
            {
                ItemSelected = itemSelected;
            }

            if (stopScanning)
            {
                DestinationType = MainSettings.ScannerStateType.Inquiry;
            }
        }

        /// <summary>
        /// If the entry holds text, any pending price edit is saved and that text becomes the
        /// finished barcode. Otherwise FinishScan looks up the previous finished barcode again.
        /// </summary>
        private void StartScan(string barcode)
        {
            if (BarcodeScanned.Text != "")
            {
                HandlePriceChange();
                if (barcode != null)
                {
                    BarcodeFinished.Text = barcode.Trim();
                }

                BarcodeScanned.Text = "";
            }
            FinishScan();
        }


        /// <summary>
        /// Shows one of three states: an active item with its details, an inactive item as
        /// "Authorized item not found", or a null item as "not in pricebook". Both failure states
        /// play the error sound.
        /// </summary>
        private void ShowLocalItem()
        {
            if (LocalItem != null)
            {
                if (LocalItem.InactiveFlag == false)
                {
                    SetEditState();

                    // Cost is shown to four decimals, for example 1.5 becomes "1.5000", while
                    // prices use two, for example 2.5 becomes "2.50".
                    Cost.Text = String.Format("{0:0.0000}", LocalItem.Cost);

                    string message;
                    //if there is a pending price change, show it the next time the item is scanned
                    ObservableCollection<TransactionPriceChange> priceChangeCol = DALLocal.FindExistingPriceChange(out message, LocalItem.ItemPkgID);
                    // A pending price change overrides the pricebook price on screen and in
                    // LocalItem.Price, so the gross profit below is worked out from the pending
                    // price.
                    if (priceChangeCol.Any())
                    {
                        // Writing both texts to the same value keeps HandlePriceChange from saving
                        // again unless the user edits; setting PriceWrite.Text also fires
                        // PriceWrite_TextChanged.
                        PriceWrite.Text = priceChangeCol[0].Price.ToString("F2");
                        PriceRead.Text = priceChangeCol[0].Price.ToString("F2");
                        LocalItem.Price = priceChangeCol[0].Price;
                        Status.Text = "Item found in pricebook with pending price change.";
                    }
                    else
                    {
                        PriceWrite.Text = LocalItem.Price.ToString("F2");
                        PriceRead.Text = LocalItem.Price.ToString("F2");
                        Status.Text = "Item found in pricebook";
                    }

                    NamePrompt.Text = "Name: " + Left(LocalItem.Name, 20);
                    CatPrompt.Text = "Category: " + Left(LocalItem.Category, 20);
                    Package.Text = LocalItem.Package;
                    SellingQty.Text = LocalItem.SellQuantity.ToString();
                    GP.Text = (GPCalculations.SimpleCalculateGPString(LocalItem.Cost, LocalItem.Price)) + @"%";
                }
                else
                {
                    // Reached only when a single package matches and it is inactive, because
                    // multi-match results are filtered by CleanCacheOfInactives first.
                    SetInitialState();
                    Status.Text = "Authorized item not found.";
                    Package.Text = "";
                    SellingQty.Text = "";
                    Cost.Text = "0";
                    PriceWrite.Text = "0";
                    PriceRead.Text = "0";
                    GP.Text = "0";
                    NamePrompt.Text = "Name: Authorized item not found.";
                    CatPrompt.Text = "Category:";
                    DependencyService.Get<IMessage>().PlayPain();
                }
            }
            else
            {
                SetInitialState();
                Status.Text = "Item not found in pricebook";
                Package.Text = "";
                SellingQty.Text = "";
                Cost.Text = "0";
                PriceWrite.Text = "0";
                PriceRead.Text = "0";
                GP.Text = "0";
                NamePrompt.Text = "Name: Not in Pricebook";
                CatPrompt.Text = "Category:";
                DependencyService.Get<IMessage>().PlayPain();
            }
        }

        /// <summary>
        /// Returns at most len leading characters; for example, a 25-character name keeps its first
        /// 20, a shorter string comes back whole, and null stays null, which the caller's
        /// concatenation turns into just the prefix.
        /// </summary>
        private string Left(string input, int len)
        {
            if (input != null)
            {
                if (input.Length < len)
                {
                    return (input);
                }
                return input.Substring(0, len);
            }
            return null;
        }

        /// <summary>
        /// Chooses the package to show. A single match is returned even if inactive. For several
        /// matches, scanning the barcode of the cached head again rotates the cache; any other
        /// barcode rebuilds it from the active matches only.
        /// </summary>
        private ItemPkg PickItemToShow(List<ItemPkg> itemsFound)
        {
            if (itemsFound != null)
            {
                if (itemsFound.Count == 1)
                {
                    CachedItems.Clear(); 
                    MoreToView.IsVisible = false;
                    return itemsFound[0];
                }
                else if (itemsFound.Count > 1)
                {
                    if (CachedItems != null && CachedItems.Count > 1)
                    {
                        // For example, with cache [A,B,C] for this barcode, scanning it again
                        // gives [B,C,A] and shows B, so repeated scans cycle through the packages.
                        if (CachedItems[0].Barcode == BarcodeFinished.Text)
                        {
                            RotateList();
                            MoreToView.IsVisible = true;
                            return CachedItems[0];
                        }

                        if (CachedItems != null)
                        {
                            CachedItems.Clear();
                            // A new barcode replaces the cache. If every match is inactive the
                            // list is empty, FirstOrDefault returns null and the item is shown as
                            // not found.
                            CachedItems = CleanCacheOfInactives(new List<ItemPkg>(itemsFound));
                            MoreToView.IsVisible = CachedItems.Count > 1;
                            return CachedItems.FirstOrDefault();
                        }
                    }
                    else
                    {
                        CachedItems.Clear();
                        CachedItems = new List<ItemPkg>(itemsFound);
                        // Inactive packages are dropped, and the item returned is the first active
                        // one.
                        CachedItems = CleanCacheOfInactives(CachedItems);
                        if (CachedItems.Count > 1)
                        {
                            MoreToView.IsVisible = true;
                            return CachedItems[0];
                        }
                        else if (CachedItems.Count == 1)
                        {
                            MoreToView.IsVisible = false;
                            return CachedItems[0];
                        }
                        else
                        {
                            MoreToView.IsVisible = false;
                            return null;
                        }
                    }
                }
                else
                {
                    CachedItems.Clear();
                    MoreToView.IsVisible = false;
                    return null;
                }
            }
            else
            {
                CachedItems.Clear();
                MoreToView.IsVisible = false;
                return null;
            }

            CachedItems.Clear();
            MoreToView.IsVisible = false;
            return null;
        }

        /// <summary>
        /// Returns a new list of the packages whose InactiveFlag is false, in their original order;
        /// the input list is left unchanged.
        /// </summary>
        private List<ItemPkg> CleanCacheOfInactives(List<ItemPkg> list2Cleanse)
        {
            List<ItemPkg> cleansed = new List<ItemPkg>();
            foreach (var record in list2Cleanse)
            {
                if (record.InactiveFlag == false)
                {
                    cleansed.Add(record);
                }
            }
            return cleansed;
        }

        /// <summary>
        /// Tapping the "more" area shows the next cached package; with a single cached package it
        /// redisplays the same one.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs args)
        {
            if (CachedItems.Count > 0)
            {
                RotateList();
                LocalItem = CachedItems[0];
                ShowLocalItem();
            }
        }

        private void BarcodeScanned_OnUnfocused(object sender, FocusEventArgs e)
        {
            // Pulls focus straight back so scanner input always lands in the barcode entry.
            BarcodeScanned.Focus();
        }

        /// <summary>
        /// Returning false makes the one-second timer fire only once, re-enabling the Find button
        /// after the brief lockout against repeated taps.
        /// </summary>
        private bool FindCallback()
        {
            FindButton.IsEnabled = true;
            return false;
        }

        /// <summary>
        /// Keeps the gross profit in step with the typed price. Text that fails to parse, such as
        /// an empty entry, leaves the previous price and GP in place.
        /// </summary>
        private void PriceWrite_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LocalItem.Price = Convert.ToDecimal(PriceWrite.Text);
                GP.Text = GPCalculations.SimpleCalculateGP(LocalItem.Cost, LocalItem.Price) + "%";
            }
            catch (Exception ex)
            {
            }
        }

        private async void PrintButton_OnClicked(object sender, EventArgs e)
        {
            // NamePrompt is visible only in the edit state, so a label is printed only for an
            // active found item, with its price in default decimal formatting after a dollar sign.
            if (NamePrompt.IsVisible)
            {
                LabelPrint.Print(LabelPrint.MakeMyZPLLabel(MainSettings.selectedStore.Name, LocalItem.Name, LocalItem.Barcode, "$" + LocalItem.Price.ToString(), ScanPage.BarCodeType));
            }
        }

        private async void FindButton_OnClicked(object sender, EventArgs e)
        {
            // The button is disabled for one second, with FindCallback re-enabling it, and the
            // scanner is turned off while the find popup is open.
            FindButton.IsEnabled = false;
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), FindCallback);

            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
            findPopup = new FindPopup(this);

            await Navigation.PushPopupAsync(findPopup);
        }
    }
}
