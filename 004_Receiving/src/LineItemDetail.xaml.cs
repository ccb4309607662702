/*
 * Provides a receiving screen for viewing and editing one line item of a transaction, and saves
 * every edit to the local store through DALLocal. Scans, find-popup entries and vendor-number
 * lookups pass through FinishScan or HandleVonFindCommand, which classify the code and then load a
 * vendor item, an existing local line, or an add-item page into LocalItem. RefreshValues copies
 * LocalItem onto the screen while AutomatedChange is raised, so the TextChanged handlers ignore
 * those writes. User edits flow back through the TextChanged handlers and UpdateItemLine, which
 * save the line and ask the calling LineItemList to reload. That list page also drives
 * Next/Previous navigation and enables those buttons.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Receiving.Pages;
using Receiving.Popups;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineItemDetail : ScanPage
    {
        /// <summary>
        /// The line currently shown and saved. Scans, picks and navigation replace it, and
        /// UpdateItemLine writes its values back under SelectedTransactionHeaderID.
        /// </summary>
        public TransactionItem LocalItem;
        /// <summary>
        /// The list page that opened this one. It is used for first/last checks, moving between
        /// lines, the current line collection, and reloading after each save.
        /// </summary>
        private LineItemList Caller;                   //reference to the LineItemList class
        private FindPopup findPopup;
        private int SelectedTransactionHeaderID;
        private string SelectedVendorID;
        public VendorItem vendorItemSelected;
        /// <summary>
        /// Filled by FinishScan with the vendor matches for the last scan. HandlePackageSelection
        /// reads it later, when the package popup returns, so it must still hold that scan's
        /// matches at that point.
        /// </summary>
        private List<VendorItem> vendorItemsFound;
        /// <summary>
        /// Remember whether Previous and Next were enabled at the moment HideButtons hid them.
        /// </summary>
        private bool PreviousState;
        private bool NextState;
        /// <summary>
        /// The vendor number whose local lines HandleLocalFound offered in a picker.
        /// HandleItemSelected queries the local store with it again to find the chosen line.
        /// </summary>
        private String VonSelected;

        /// <summary>
        /// Last choice stored by HandleBarcodeSelected and matched by PickBarcode against
        /// ItemPkgID.
        /// </summary>
        private ListItem ItemSelected;
        /// <summary>
        /// True while RefreshValues writes to the entries, so the TextChanged handlers neither
        /// parse nor save those programmatic changes.
        /// </summary>
        private bool AutomatedChange;



        public LineItemDetail()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Points scanner input at this page before the base ScanPage appearance logic runs.
            DestinationType = MainSettings.ScannerStateType.LineItemDetail;

            base.OnAppearing();
            // Next is enabled only when the list page reports this item is not its last line.
            // Previous likewise uses the first-line check.
            Next.IsEnabled = ! Caller.IsThisLast(LocalItem);
            Previous.IsEnabled = ! Caller.IsThisFirst(LocalItem);
            string error;
            // Reloads settings each time the page appears. The error text from the load is not
            // read here.
            MainSettings.Load(out error);
            QuantityPurchased.Focus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Switches the scanner off whenever this page leaves the screen.
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
        }

        protected override void SetScanData(string barcode)
        {
            // Turns the scanner off first, so no further scan arrives while this one is handled.
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);

            try
            {
                // Saves the line already on screen before a new barcode replaces it, but only when
                // a quantity has been typed.
                if (!string.IsNullOrEmpty(QuantityPurchased.Text))
                {
                    UpdateItemLine(Barcode.Text, false);
                }
                // The returned task is not awaited, so this catch only sees exceptions raised
                // before FinishScan reaches its first await.
                ContainerFinishScan(barcode);
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "Ok");
            }
        }

        private Task ContainerFinishScan(string barcode)
        {
            var tcs = new TaskCompletionSource<bool>();      
            
            // FinishScan reads the barcode from this label, so it has to be set before that call.
            BarcodeFinished.Text = barcode;
            try
            {
                DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
                FinishScan();


                tcs.SetResult(true);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
                tcs.TrySetResult(false);
            }
            finally
            {
                // Runs on success and failure alike, so scanner input always returns to this page.
                DestinationType = MainSettings.ScannerStateType.LineItemDetail;
            }
            return tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // Pressing back saves the current line when a quantity is present, then lets the base
            // class handle navigation.
            if (!string.IsNullOrEmpty(QuantityPurchased.Text))
            {
                UpdateItemLine(Barcode.Text, false);
            }
            return base.OnBackButtonPressed();
        }

        public void HandleFindCommand(string dataToFind)
        {
            // Routes a typed find value through the same path as a scanned barcode.
            DestinationType = MainSettings.ScannerStateType.LineItemDetail;
            HandleBarcodeScanned(dataToFind);
        }

        public async void HandleVonFindCommand(string dataToFind)
        {
            // Resolution order is: a line already on this transaction for the vendor number, then
            // the vendor catalogue by item number, then the not-found prompt.
            ObservableCollection<TransactionItem> localItems;

            // did we find a Von for the vendor?
            if (ProcessBarcode.IsVonSpecifiedLocal(this, dataToFind, BarcodeFinished, SelectedVendorID, Caller.TransactionItemList.LineItemList, out localItems, SelectedTransactionHeaderID))
            {
                // The vendor number is already on local lines, so the user chooses between editing
                // one of them and adding another.
                await HandleLocalFound(localItems.ToList(), dataToFind, true);
                return;
            }

            VendorItem vendorItem = MasterDAL.VendorItemByItemNumber(dataToFind, SelectedVendorID);
            if (vendorItem != null)
            {
                TransactionItem thisItem = new TransactionItem();
                // Catalogue hit: builds a new line with an empty barcode, shows it, then
                // recalculates totals and saves it.
                thisItem = ProcessBarcode.BuildTransactionFromVendor(vendorItem, "", SelectedTransactionHeaderID);
                LocalItem = thisItem;
                RefreshValues();
                QuantityOnTextChanged();
                return;
            }

                // Nothing matched anywhere. AddItem receives BarcodeFinished.Text, the value
                // currently shown in that label, rather than dataToFind itself.
                if (await ProcessBarcode.HandleItemNotFound(BarcodeFinished.Text, this))
                {
                    AddItem addItem = new AddItem(this, SelectedTransactionHeaderID, SelectedVendorID, BarcodeFinished.Text, true, null);
                    await Navigation.PushModalAsync(addItem);
                }
                DestinationType = MainSettings.ScannerStateType.LineItemDetail;

        }

        public void Closing(Button sourceButton)
        {
            // Resets the button colour and closes the top popup.
            sourceButton.BackgroundColor = Color.Cornsilk;
            Navigation.PopPopupAsync();
            ReturnFocus();
        }

        public void SelectItem(List<VendorItem> vendorItemsFound, string barcode)
        {
            // Builds picker rows from the vendor matches. Id is a running index from 0, and GuidID
            // carries VendorItemID so HandlePackageSelection can map the choice back. Rows flagged
            // Default start preselected.
            ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
            int i = 0;
            foreach (var item in vendorItemsFound)
            {
                ListItem listItem = new ListItem();
                listItem.Id = i++;
                // The row text is the package and the order number joined by a hyphen.
                listItem.VisibleName = item.Package + "-" + item.OrderNumber;
                listItem.GuidID = item.VendorItemID;
                if (item.Default) listItem.Selected = true;
                items.Add(listItem);

            }
            // HandlePackageSelection runs when the user picks or closes this popup.
            ListPick listPick = new ListPick("Select a package:", items, HandlePackageSelection, barcode, true, false);
            Navigation.PushPopupAsync(listPick);
        }

        async private void HandlePackageSelection(ListItem itemReturned, string barcode, bool stopScanning, bool isVon)
        {

            ObservableCollection<TransactionItem> localItems = new ObservableCollection<TransactionItem>();

            // A null result means nothing was picked, so no line is loaded.
            if (itemReturned != null)
            {
                foreach (var item in vendorItemsFound)
                {
                    // Matches on VendorItemID. This looks in the vendorItemsFound field rather
                    // than in the list that was passed to SelectItem.
                    if (item.VendorItemID == itemReturned.GuidID)
                    {
                        LocalItem = ProcessBarcode.BuildTransactionFromVendor(item, barcode, SelectedTransactionHeaderID);
                        // If this order number and purchase quantity already appear on the
                        // transaction's lines, the user chooses whether to edit or add. Otherwise
                        // the new line is shown and saved.
                        if (ProcessBarcode.IsBarcodeLocal(item.OrderNumber, LocalItem.PurchaseQty, SelectedTransactionHeaderID, Caller.TransactionItemList.LineItemList, out localItems))
                        {
                            await HandleLocalFound(localItems.ToList(), item.OrderNumber, true);
                            break;
                        }
                        RefreshValues();
                        QuantityOnTextChanged();
                        break;
                    }
                }
            }

            // Returns scanner input to this page only when the picker asked to stop scanning.
            if (stopScanning) DestinationType = MainSettings.ScannerStateType.LineItemDetail;
        }


        public LineItemDetail(TransactionItem selectedItem, LineItemList caller, int _selectedTransactionHeaderID, string _selectedVendorID)
        {
            InitializeComponent();

            SelectedTransactionHeaderID = _selectedTransactionHeaderID;
            SelectedVendorID = _selectedVendorID;

            // Keeps the list page so saves can refresh it and navigation can step through its
            // lines.
            Caller = caller;       //setting it equal to the referring object

            // One find popup is created here and reused each time FindButton is pressed.
            findPopup = new FindPopup(this);

            LocalItem = selectedItem;       //set the local line item equal to the one passed in from the caller

            // Only lines flagged as new can be opened in the AddItem editor through the Edit
            // button.
            if (LocalItem.NewItemFlag)
            {
                Edit.IsVisible = true;
            }
            else
            {
                Edit.IsVisible = false;
            }

            // The binding context stays on this first item. Later replacements of LocalItem reach
            // the screen through RefreshValues, which writes the control texts directly.
            BindingContext = LocalItem;     //take the values and bind them to the screen control objects

            // Settings must be loaded before the two calls below read the cost and price change
            // permissions.
            MainSettings.CurrentSettings = AppSettings.GetSettings();

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the quantity prompt only recolours the quantity entry.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                QuantityPurchased.BackgroundColor = Color.Cornsilk;
            };
            QuantityPurchasedPrompt.GestureRecognizers.Add(tapGestureRecognizer);

            AllowChangeBasedOnSettings(MainSettings.CurrentSettings.AllowItemCostChange, Cost);        //determine if the order cost can be changed or not
            AllowChangeBasedOnSettings(MainSettings.CurrentSettings.AllowItemPriceChange, Price);      //determine if the order retail can be changed or not

            CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);              //calculate the totals
           
            // Shows gross profit as a percentage built from the pack quantities, cost, deferred
            // rebates and price.
            GP.Text = GPCalculations.CalculateGP(LocalItem.PurchaseQty, LocalItem.SellQty, LocalItem.Cost, LocalItem.DeferredRebates, LocalItem.Price).ToString() + "%";
            Next.IsEnabled = !Caller.IsThisLast(LocalItem);
            Previous.IsEnabled = !Caller.IsThisFirst(LocalItem);
            RefreshValues();
        }


        public void ReturnFocus()
        {
        }

        private void AllowChangeBasedOnSettings(bool setting, Entry button2Change)
        {
            // Disabled entries are also made transparent, so a locked cost or price looks
            // different from an editable one.
            if (!setting)//settings check for invoice cost change
            {
                button2Change.BackgroundColor = Color.Transparent;
                button2Change.IsEnabled = false;
            }
            else
            {
                button2Change.BackgroundColor = Color.Cornsilk;
                button2Change.IsEnabled = true;
            }
        }

        /// <summary>
        /// Parses text typed into the quantity, cost or price entry into LocalItem. A leading "$"
        /// causes every "$" to be removed before parsing.
        /// </summary>
        public void SetLocalValue(string text, Entry source)
        {
            if (text != null)
            {
                if (text.StartsWith("$"))
                {
                    text = text.Replace("$", "");
                }
                try
                {
                    // Empty text leaves the item unchanged. Formatting a string with a numeric
                    // pattern returns the string as it is, so Convert.ToDecimal parses the raw
                    // text.
                    if (!string.IsNullOrEmpty(text))
                    {

                        if (source == QuantityPurchased)
                        {
                            LocalItem.Quantity = Convert.ToDecimal(text);
                        }

                        if (source == Cost)
                        {
                            // The cost is flagged as changed whenever a value is applied, even if
                            // it equals the old cost.
                            LocalItem.CostChangeFlag = true;
                            LocalItem.Cost = Convert.ToDecimal(string.Format("{0:0.0000}", text));
                        }

                        if (source == Price)
                        {
                            LocalItem.PriceChangeFlag = true;
                            LocalItem.Price = Convert.ToDecimal(string.Format("{0:0.0000}", text));
                        }
                    }
                }
                catch (Exception exception)
                {
                    // On a parse failure the field is set to 0 and the entry is cleared. A lone
                    // "." is kept so the user can go on typing a value such as ".5".
                    if (source == QuantityPurchased)
                    {
                        LocalItem.Quantity = 0;
                        if (text != ".") QuantityPurchased.Text = "";
                    }

                    if (source == Cost)
                    {
                        LocalItem.CostChangeFlag = true;
                        LocalItem.Cost = 0;
                        if (text != ".") Cost.Text = "";
                    }

                    if (source == Price)
                    {
                        LocalItem.PriceChangeFlag = true;
                        LocalItem.Price = 0;
                        if (text != ".") Price.Text = "";
                    }
                }
            }
        }

        public void HideButtons()
        {
            // Captures the enabled states before the buttons are hidden.
            PreviousState = Previous.IsEnabled;
            NextState = Next.IsEnabled;

            Delete.IsVisible = false;
            Ok.IsVisible = false;
            Previous.IsVisible = false;
            Next.IsVisible = false;
        }

        public void QuantityOnTextChanged()
        {
            // Recalculates the totals, then saves the line through UpdateItemLine.
            CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);        //calculate the totals
            UpdateItemLine(Barcode.Text, false);
        }

        public void RefreshValues()
        {
            // Raising the flag keeps the entry writes below from triggering the TextChanged save
            // handlers.
            AutomatedChange = true;
            Barcode.Text = LocalItem.Barcode;
            // Rounds the cost to four decimal places for display. For example, a cost of 2.5 is
            // shown as 2.5000, and a price of 1 as 1.00.
            Cost.Text = Convert.ToDecimal(string.Format("{0:0.0000}", LocalItem.Cost)).ToString();
            Price.Text = Convert.ToDecimal(string.Format("{0:0.00}", LocalItem.Price)).ToString();

            // Name and vendor item are cut to 25 characters. A null name shows only the "Name: "
            // prefix.
            NamePrompt.Text = "Name: " + Left(LocalItem.Name, 25);
            VendorItemPrompt.Text = "VendorItem: " + Left(LocalItem.OrderNumber, 25);
            PurchQtyPrompt.Text = "PurchaseQty: " + LocalItem.PurchaseQty;
            PurchaseQty.Text = LocalItem.PurchaseQty.ToString();
            SellQty.Text = LocalItem.SellQty.ToString();

            // A zero quantity is shown as an empty entry, so the user types a fresh count.
            if (LocalItem.Quantity == 0)
            {
                QuantityPurchased.Text = "";
            }
            else
            {
                QuantityPurchased.Text = LocalItem.Quantity.ToString();
            }

            CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);        //calculate the totals
            Next.IsEnabled = !Caller.IsThisLast(LocalItem);
            Previous.IsEnabled = !Caller.IsThisFirst(LocalItem);
            // Lowered last, after every control has been written.
            AutomatedChange = false;
        }

        /// <summary>
        /// Returns how many sell units one purchase unit holds. For example, purchaseQty 12 and
        /// sellQty 1 gives 12. A sellQty of 0 is treated as 1, and if the division throws,
        /// purchaseQty is returned.
        /// </summary>
        private decimal PurchaseContext(decimal purchaseQty, decimal sellQty)
        {
            try
            {
                if (sellQty == 0) sellQty = 1;
                return purchaseQty / sellQty;
            }
            catch (Exception exception)
            {
                return purchaseQty;
            }
        }

        private string Left(string input, int len)
        {
            // Returns the first len characters. Null stays null, and shorter strings come back
            // whole.
            if (input == null) return null;
            if (input.Length < len) return input;

            return input.Substring(0, len);
        }

        public void CalculateExtendedCost(TransactionItem item, Label ExtendedCost, Label ExtendedPrice)
        {
            // Extended cost is cost times quantity, for example 2.50 × 4 = 10.00. Extended retail
            // also multiplies by the pack ratio, for example price 1.00 × 4 × 12 = 48.00. Both are
            // shown with two decimals.
            item.ExtendedCost = (decimal)item.Cost * item.Quantity;
            ExtendedCost.Text = item.ExtendedCost.ToString("F2");
            item.ExtendedRetail = (decimal)item.Price * item.Quantity * PurchaseContext(item.PurchaseQty, item.SellQty);
           
            ExtendedPrice.Text = item.ExtendedRetail.ToString("F2");
            GP.Text = GPCalculations.CalculateGP(item.PurchaseQty, item.SellQty, item.Cost, item.DeferredRebates, item.Price).ToString() + "%";
        }


        /// <summary>
        /// Copies the barcode and the screen's cost, price and sell quantity back into LocalItem.
        /// Each copy has its own try, so one bad field keeps its old value without blocking the
        /// others.
        /// </summary>
        private void SetLocals(string oldBarcode)
        {
            try { LocalItem.Barcode = oldBarcode; } catch { }
            try { LocalItem.Cost = Convert.ToDecimal(string.Format("{0:0.0000}", Cost.Text)); } catch { }
            try { LocalItem.Price = Convert.ToDecimal(string.Format("{0:0.00}", Price.Text)); } catch { }
            try { LocalItem.SellQty = Convert.ToDecimal(SellQty.Text); } catch { }
        }

        private DALLocal.AddUpdateResult UpdateItemLine(string oldBarcode, bool ForceAdd = false)
        {
            // Ties the line to the transaction open on this page before saving.
            LocalItem.HeaderId = SelectedTransactionHeaderID;

            SetLocals(oldBarcode);
            string error;
            // Inserts or updates the line keyed by LocalItem.Id. ForceAdd is passed through to the
            // data layer.
            DALLocal.AddUpdateResult returnResult = DALLocal.InsertUpdateItemLine(out error,SelectedTransactionHeaderID, LocalItem, LocalItem.Id, ForceAdd);
            
            // Reloads the list page so it reflects the saved line.
            Caller.UpdateList(SelectedTransactionHeaderID);

            return returnResult;
        }

        private void Ok_OnClicked(object sender, EventArgs e)
        {
            // Saves the current line and closes this modal page.
            UpdateItemLine(Barcode.Text, false);
            Navigation.PopModalAsync();
        }

        private async void Delete_OnClicked(object sender, EventArgs e)
        {
            // Lines without a positive header id are not offered for deletion, and the page stays
            // open. Answering No closes the page without deleting.
            if (LocalItem.HeaderId > 0)
            {
                if (await Application.Current.MainPage.DisplayAlert("Delete Item?", "Are you sure you want to delete this item?", "Yes", "No"))
                {
                    string error;
                    DALLocal.DeleteLineItemFromInvoice(out error,LocalItem.HeaderId, LocalItem.Id);
                    // Refreshes the list page before this page closes.
                    Caller.UpdateList(LocalItem.HeaderId);
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await Navigation.PopModalAsync();
                }
            }
        }

        private void Next_OnClicked(object sender, EventArgs e)
        {
            // Moving between lines is done by the list page, given the current item.
            Caller.MoveNext(LocalItem);
            ReturnFocus();
        }

        private void Previous_OnClicked(object sender, EventArgs e)
        {
            Caller.MovePrevious(LocalItem);
            ReturnFocus();
        }

        private async void Minus_OnClicked(object sender, EventArgs e)
        {
            // Writing the new count to the entry raises Quantity_TextChanged, which parses it
            // again and saves the line.
            LocalItem.Quantity--;
            QuantityPurchased.Text = LocalItem.Quantity.ToString();
            ReturnFocus();
        }

        private async void Plus_OnClicked(object sender, EventArgs e)
        {
            LocalItem.Quantity++;
            QuantityPurchased.Text = LocalItem.Quantity.ToString();
            ReturnFocus();
        }

        private async void FindButton_OnClicked(object sender, EventArgs e)
        {
            // The button is disabled for one second to block repeated presses. FindCallback
            // returns false, so the timer fires only once.
            FindButton.IsEnabled = false;
            Device.StartTimer(new TimeSpan(0, 0, 0, 1, 0), FindCallback);

            await Navigation.PushPopupAsync(findPopup);
        }

        private bool FindCallback()
        {
            FindButton.IsEnabled = true;
            return false;
        }

        /// <summary>
        ///  Processes the barcode held in BarcodeFinished after a scan or a find.
        /// </summary>
        private async void FinishScan()
        {
            // Reset for each scan. DetermineBarcodeStatus fills both lists through its out
            // parameters.
            vendorItemsFound = new List<VendorItem>();
            List<TransactionItem> localBarcodesFound = new List<TransactionItem>();

            ProcessBarcode.BarcodeStatus returnResult = ProcessBarcode.DetermineBarcodeStatus(BarcodeFinished.Text, Caller.TransactionItemList.LineItemList, SelectedVendorID, SelectedTransactionHeaderID, out localBarcodesFound, out vendorItemsFound);
            switch (returnResult)
            {
                case (ProcessBarcode.BarcodeStatus.OneFound):
                    TransactionItem thisItem = new TransactionItem();
                    thisItem = ProcessBarcode.BuildTransactionFromVendor(vendorItemsFound[0], BarcodeFinished.Text, SelectedTransactionHeaderID);
                    ObservableCollection<TransactionItem> localItems = new ObservableCollection<TransactionItem>();
                    // Checks whether this vendor item's order number and purchase quantity are
                    // already on the transaction, before the scanned line replaces the one on
                    // screen.
                    if (ProcessBarcode.IsBarcodeLocal(vendorItemsFound[0].OrderNumber, 
                                                      thisItem.PurchaseQty,
                                                      SelectedTransactionHeaderID, 
                                                      Caller.TransactionItemList.LineItemList,  
                                                      out localItems))
                    {
                        await HandleLocalFound(localItems.ToList(), vendorItemsFound[0].OrderNumber, true);
                    }
                    else
                    {
                        // The item is not on the transaction yet, so it becomes the shown line.
                        // RefreshValues displays it but does not save it.
                        LocalItem = ProcessBarcode.BuildTransactionFromVendor(vendorItemsFound[0], BarcodeFinished.Text, SelectedTransactionHeaderID);
                        RefreshValues();
                    }
                    break;

                case (ProcessBarcode.BarcodeStatus.NoneFound):
                    // ask for dialog box to add item?
                    if (await ProcessBarcode.HandleItemNotFound(BarcodeFinished.Text, this))
                    {
                        AddItem addItem = new AddItem(this, SelectedTransactionHeaderID, SelectedVendorID, BarcodeFinished.Text, true, null);
                        await Navigation.PushModalAsync(addItem);
                    }
                    break;

                case (ProcessBarcode.BarcodeStatus.MultipleFound):
                    // Several vendor packages match, so the user picks one. The choice arrives
                    // later in HandlePackageSelection.
                    SelectItem(vendorItemsFound, BarcodeFinished.Text);
                    break;

                case (ProcessBarcode.BarcodeStatus.Ignore):
                    break;
            }
        }

        private async Task HandleLocalFound(List<TransactionItem> transactionItemsFound, string von, bool isVon)
        {
            // Shows Edit when the current line is new. Nothing here hides the button again.
            if (LocalItem.NewItemFlag)
            {
                Edit.IsVisible = true;
            }

            if (transactionItemsFound.Any())
            {
                // Asks the user what to do with the matching lines. Only the results "EDIT" and
                // "ADD" lead to any action.
                string action = await ProcessBarcode.HandleLocalItemsFound(this);
                if (action == "EDIT")
                {
                    // With several matches, the user picks one line. VonSelected is saved because
                    // HandleItemSelected queries by it again to get the chosen line.
                    if (transactionItemsFound.Count > 1)
                    {
                        ObservableCollection<ListItem> itemsFound = new ObservableCollection<ListItem>();
                        foreach (var transaction in transactionItemsFound)
                        {
                            ListItem listItem = new ListItem();
                            listItem.VisibleName = Left(transaction.Name,20) + " Qty(" + transaction.Quantity.ToString() + ")";
                            listItem.Id = transaction.Id;
                            itemsFound.Add(listItem);
                        }
                        VonSelected = von;
                        ListPick listPick = new ListPick("Select item:", itemsFound, HandleItemSelected, transactionItemsFound[0].PurchaseQty.ToString(), false, isVon);
                        await Navigation.PushPopupAsync(listPick);
                    }
                    else
                    {
                        // A single match is loaded directly, and focus moves to its quantity.
                        LocalItem = transactionItemsFound[0];      // one found
                        RefreshValues();
                        QuantityPurchased.Focus();
                    }
                }
                else if (action == "ADD")
                {
                    TransactionItem thisItem = new TransactionItem();
                    thisItem = transactionItemsFound[0];
                    // Starts from the first match with a zero count. Id is set to 0, so the next
                    // save passes 0 instead of the matched line's id to InsertUpdateItemLine.
                    thisItem.Quantity = 0;
                    thisItem.Id = 0;
                    LocalItem = thisItem;
                    RefreshValues();
                    QuantityPurchased.Focus();
                }

            }

        }
        /// <summary>
        /// Called when the popup list is closed, but user selected an Item from the list; Item.Id has the key value
        /// </summary>
        /// <param name="itemSelected"></param>
        /// <param name="CompanyId"></param>
        /// <param name="stopScanning"></param>
        /// <param name="isVon"></param>

        private void HandleItemSelected(ListItem itemSelected, String CompanyId, bool stopScanning, bool isVon)
        {

            ObservableCollection<TransactionItem> bc = new ObservableCollection<TransactionItem>();
            string error;
            // Reads the transaction's lines for VonSelected again and loads the one whose Id
            // matches the picked row. A null pick, or no matching Id, leaves LocalItem unchanged.
            if (DALLocal.FindLocalTransactionItem(SelectedTransactionHeaderID, VonSelected, out error, out bc))
            {
                foreach (var item in bc)
                {
                    if (itemSelected != null && item.Id == itemSelected.Id)
                    {
                        LocalItem = item;
                        RefreshValues();
                        break;
                    }
                }
            }
        }

        private async Task<ItemPkg> PickBarcode(List<ItemPkg> itemsFound)
        {
            // Lists the packages by name, with ItemPkgID in GuidID. After the popup is pushed, it
            // returns the package whose id matches ItemSelected at that moment, or null.
            if (itemsFound != null)
            {
                ObservableCollection<ListItem> bc = new ObservableCollection<ListItem>();
                foreach (var item in itemsFound)
                {
                    ListItem listItem = new ListItem();
                    listItem.VisibleName = item.Name;
                    listItem.GuidID = item.ItemPkgID;
                    bc.Add(listItem);
                }
                ListPick listPick = new ListPick("Select item:", bc, HandleBarcodeSelected, "", true, false);
                await Navigation.PushPopupAsync(listPick);

                foreach (var item in itemsFound)
                {
                    if (ItemSelected != null && item.ItemPkgID == ItemSelected.GuidID)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private void HandleBarcodeSelected(ListItem itemSelected, String CompanyId, bool stopScanning, bool isVon)
        {

            if (itemSelected != null)
            {
                // Only a non-null pick overwrites ItemSelected, so a cancelled popup keeps the
                // previous choice.
                ItemSelected = itemSelected;
            }

            if (stopScanning) DestinationType = MainSettings.ScannerStateType.LineItemDetail;
        }

        private void HandleBarcodeScanned(string barcode)
        {
            // Saves the line on screen first, when a quantity has been entered.
            if (!string.IsNullOrEmpty(QuantityPurchased.Text))
            {
                UpdateItemLine(Barcode.Text, false);
            }

            // An empty barcode stops here, after that save.
            if (!String.IsNullOrEmpty(barcode))
            {
                BarcodeFinished.Text = barcode;
                FinishScan();
                return;
            }
        }

        public bool SaveNewItem(TransactionItem itemToSave, out string error)
        {
            try
            {

                // Saves under the item's own HeaderId. Any exception becomes a false result, with
                // the exception message in error.
                DALLocal.InsertUpdateItemLineScanned(out error, itemToSave.HeaderId, itemToSave);
                return true;

            }
            catch (Exception exception)
            {
                error = exception.Message;
                return false;
            }
        }

        private async void Edit_OnClicked(object sender, EventArgs e)
        {
            // Opens AddItem on the current line with false as its fourth argument, unlike the
            // not-found paths, which pass true.
            AddItem addItem = new AddItem(this, SelectedTransactionHeaderID, SelectedVendorID, LocalItem.Barcode, false, LocalItem);
            await Navigation.PushModalAsync(addItem);
        }

        void Price_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Skips programmatic writes from RefreshValues. For user edits, the price is parsed,
            // set to 0 on failure, flagged as changed, and then the totals are recalculated and
            // the line is saved on every keystroke.
            if (!AutomatedChange)
            {
                try
                {
                    LocalItem.Price = Convert.ToDecimal(string.Format("{0:0.00}", Price.Text));
                }
                catch (Exception exception)
                {
                    LocalItem.Price = 0;
                }

                LocalItem.PriceChangeFlag = true;
                CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);
                UpdateItemLine(LocalItem.Barcode, false);
            }
        }
        void Cost_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Handles cost the same way as price: a failed parse gives 0, the change flag is set,
            // and the line is recalculated and saved.
            if (!AutomatedChange)
            {
                try //attempt to not allow bad data form
                {
                    LocalItem.Cost = Convert.ToDecimal(string.Format("{0:0.0000}", Cost.Text));
                }
                catch (Exception exception)
                {
                    LocalItem.Cost = 0;
                }
                LocalItem.CostChangeFlag = true;
                CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);
                UpdateItemLine(LocalItem.Barcode, false);
            }
        }

        void Quantity_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!AutomatedChange)
            {
                try
                {
                    // Text that cannot be parsed, including an empty entry, sets the quantity to
                    // 0.
                    LocalItem.Quantity = Convert.ToDecimal(string.Format("{0:0.0000}", QuantityPurchased.Text));
                }
                catch (Exception exception)
                {
                    LocalItem.Quantity = 0;
                }
                // Writing SellQty.Text can raise SellQty_OnTextChanged, which parses and saves
                // again.
                SellQty.Text = LocalItem.SellQty.ToString();
                CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);
                UpdateItemLine(LocalItem.Barcode, false);
            }
        }

        void SellQty_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!AutomatedChange)
            {
                try
                {
                    LocalItem.SellQty = Convert.ToDecimal(string.Format("{0:0.0000}", SellQty.Text));
                }
                catch (Exception exception)
                {
                    // An unparsable sell quantity falls back to 1 rather than 0, matching the
                    // divisor default in PurchaseContext.
                    LocalItem.SellQty = 1;
                }
                CalculateExtendedCost(LocalItem, ExtendedCost, ExtendedPrice);
                UpdateItemLine(LocalItem.Barcode, false);
            }
        }
    }
}
