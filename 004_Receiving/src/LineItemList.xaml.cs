/*
 * Lists the line items of one invoice transaction with cost and retail totals, and turns a scanned
 * or typed code into a line to edit, a new line built from a vendor item, or a new catalog item. A
 * code arrives through SetScanData, the entry's Completed event or HandleFindCommand and lands in
 * BarcodeFinished.Text. FinishScan then branches on ProcessBarcode.DetermineBarcodeStatus to a
 * LineItemDetail modal, an AddItem page or a ListPick popup. Popup choices come back through
 * callbacks that read state stored before the popup opened: vendorItemsFound, VonSelected and
 * ItemSelected. MoveNext, MovePrevious, IsThisFirst and IsThisLast step through the list by line
 * Id, so the list order is the navigation order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Receiving.Pages;
using Receiving.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineItemList
    {
        public bool SearchByUPC;
        public int SelectedTransactionHeaderID;
        public string SelectedVendorID;
        FindPopup findPopup= null;
        public InvoicePage Caller;

        /// <summary>
        /// Order number saved by HandleLocalFound just before its picker opens, and read back by
        /// HandleItemSelected to query the lines again.
        /// </summary>
        public string VonSelected;


        /// <summary>
        /// Vendor items matched by the last FinishScan; kept as a field because
        /// HandlePackageSelection runs later and matches the chosen package against this list.
        /// </summary>
        private List<VendorItem> vendorItemsFound;

        /// <summary>
        /// View model whose LineItemList UpdateList replaces on every reload; the totals, list
        /// view, navigation helpers and local-match checks all read that collection.
        /// </summary>
        public TransactionItemViewModel TransactionItemList = new TransactionItemViewModel();

        private ListItem ItemSelected;
        public VendorItem vendorItemSelected;
        private TransactionItem itemselected;

        public LineItemList(int _selectedTransactionHeaderID, string _selectedVendorID, InvoicePage caller)
        {
            InitializeComponent();
            Caller = caller;
            // Startup must run after InitializeComponent, because UpdateList writes to the XAML
            // list and total labels.
            CommonStartupCode(_selectedTransactionHeaderID, _selectedVendorID); 
        }
        protected override bool OnBackButtonPressed()
        {
            // The scanner is switched off before the page leaves, so scans don't keep arriving
            // while it is gone.
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
            return base.OnBackButtonPressed();
        }
        private void CommonStartupCode(int _selectedTransactionHeaderID, string _selectedVendorID)
        {
            SelectedTransactionHeaderID = _selectedTransactionHeaderID;
            SelectedVendorID = _selectedVendorID;
            findPopup = new FindPopup(this);
            // The parameter is passed on instead of the field, but both hold the same value once
            // the two assignments above have run.
            UpdateList(_selectedTransactionHeaderID);
        }
        protected override void OnAppearing()
        {
            DestinationType = MainSettings.ScannerStateType.LineItemList;
            base.OnAppearing();
            // Reloads on every appearance, so changes saved in a detail or add page show, with
            // fresh totals, when the user returns here.
            UpdateList(SelectedTransactionHeaderID);
            MainSettings.Load(out var err);
            DependencyService.Get<IMessage>().HideKeyboard();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off); 
        }

        protected override void SetScanData(string barcode)
        {
            // The scanner goes off first, so no second scan arrives while this one is processed.
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
            try
            {
                // The scan is handled on the main thread because it writes to UI controls. The
                // catch only covers scheduling, since the lambda runs later outside this try.
                Device.BeginInvokeOnMainThread(() => {
                    ContainerFinishScan(barcode);
                }); 
            } catch { }
        }

        private Task ContainerFinishScan(string barcode)
        {

            TaskCompletionSource<bool> taskResult = new TaskCompletionSource<bool>();
            // FinishScan reads the code from BarcodeFinished.Text, so it must be written before
            // the call.
            BarcodeFinished.Text = barcode;
            try
            {
                DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
                // FinishScan is async void, so it returns at its first await. The task is
                // completed then, not when the dialogs or pages it opens finish.
                FinishScan();
                taskResult.SetResult(true);
            }
            catch (Exception err)
            {
                taskResult.SetException(err);
                taskResult.TrySetResult(false);
            }
            return taskResult.Task;
        }

        public LineItemList(int _selectedTransactionHeaderID, string _selectedVendorID, string barcode, InvoicePage caller)
        {
            InitializeComponent();
            Caller = caller;
            CommonStartupCode(_selectedTransactionHeaderID, _selectedVendorID); 
            // Runs the find as soon as the page is built, so the page opens already handling the
            // given barcode.
            HandleFindCommand(barcode);
        }

        /// <summary>
        /// Adds up ExtendedCost and returns it, and adds up ExtendedRetail into the out value. Each
        /// value is converted on its own, and a value that fails is skipped without stopping the
        /// loop. Example: costs that convert to 2.50, fail, then 1.25 give 3.75.
        /// </summary>
        public decimal CalculateSumExtendedCost(out decimal sumExtendedRetail)
        {

            decimal answer = 0;
            sumExtendedRetail = 0;

            foreach (var transaction in TransactionItemList.LineItemList)
            {
                try
                {
                    answer += Convert.ToDecimal(transaction.ExtendedCost);
                }
                catch
                {
                    // ignore
                }

                try
                {
                    sumExtendedRetail += Convert.ToDecimal(transaction.ExtendedRetail); 
                }
                catch
                {
                    // ignore
                }
            }
            return answer;
        }
        /// <summary>
        /// Reloads the lines for the given header from the local store, rebinds the list view and
        /// rewrites both total labels. Returns true on success. On any exception it returns false
        /// and writes the log on a background task, so the caller is not held up.
        /// </summary>
        public bool UpdateList(int SelectedTransactionHeaderID)
        {
            try
            {
                IsVisible = true;
                if (TransactionItemList?.LineItemList != null)
                {
                    // The old collection is emptied before the reference is replaced, so anything
                    // still bound to it shows no stale rows.
                    TransactionItemList.LineItemList.Clear();
                }
                TransactionItemList.LineItemList = DALLocal.GetLineItemsForInvoice(out var err, SelectedTransactionHeaderID, true);
                LineItemView.ItemsSource = TransactionItemList.LineItemList;
                decimal sumExtendedRetail;
                var sumExtendedCost = CalculateSumExtendedCost(out sumExtendedRetail);
                // "C" formats with the current culture's currency symbol and decimals, so 3.75
                // shows as the local money form.
                var msg = "Total Cost " + sumExtendedCost.ToString("C")+ " " ;
                var retailMsg = "Total Retail " + sumExtendedRetail.ToString("C");
                InvoiceCost.Text = msg;
                InvoiceRetail.Text = retailMsg;
                return true;
            }
            catch (Exception e)
            {
                Task.Run(async () => { await DALLocal.Log("Error in UpdateList " + e.Message, e.StackTrace); }); 
                return false;
            }
        }

        private async void OnDetailsButton_Clicked(object sender, EventArgs e)
        {
            // The button sits inside the row template, so its parent's BindingContext is the row's
            // TransactionItem.
            var nextPage = new LineItemDetail((TransactionItem)((Button)sender).Parent.BindingContext, this, SelectedTransactionHeaderID, SelectedVendorID);
            await Navigation.PushModalAsync(nextPage);
            BarcodeScanned.Focus();
        }
        private void NewButton_OnClicked(object sender, EventArgs e)
        {
            // The blank line gets only the header Id, which ties it to this invoice; the detail
            // page fills in the rest.
            var nextPage = new LineItemDetail(new TransactionItem { HeaderId = SelectedTransactionHeaderID }, this, SelectedTransactionHeaderID, SelectedVendorID); 
            // The push is not awaited, so the focus call below runs while the page is still
            // opening.
            Navigation.PushModalAsync(nextPage);
            BarcodeScanned.Focus(); 
        }

        private async void FindButton_OnClicked(object sender, EventArgs e)
        {
            // The button is disabled for one second against double taps. FindCallback returns
            // false, so the timer fires once and turns it back on.
            FindButton.IsEnabled = false;
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), FindCallback);
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off); 
            // The same FindPopup instance, made once at startup with this page, is reused on every
            // find.
            await Navigation.PushPopupAsync(findPopup, true);
        }

        bool FindCallback()
        {
            FindButton.IsEnabled = true;
            return false;
        }
        /// <summary>
        /// Puts the text in the entry and runs the same path as pressing Enter, so a find behaves
        /// like a typed scan; the handler ignores its arguments.
        /// </summary>
        public void HandleFindCommand(string dataToFind)
        {
            DestinationType = MainSettings.ScannerStateType.LineItemList; 
            BarcodeScanned.Text = dataToFind;
            BarcodeScanned_OnCompleted(BarcodeScanned, null);
        }

        public async void HandleVonFindCommand(string dataToFind)
        {
            // Order numbers already on this invoice are checked first; only when none match is the
            // vendor catalog searched.
            if (ProcessBarcode.IsVonSpecifiedLocal(this, dataToFind, BarcodeFinished, SelectedVendorID,
                TransactionItemList.LineItemList, out var transactionsFound, SelectedTransactionHeaderID))
            {
                await HandleLocalFound(transactionsFound.ToList(), BarcodeFinished.Text, true);
            }
            else
            {
                var vendorItem = MasterDAL.VendorItemByItemNumber(dataToFind, SelectedVendorID);
                if (vendorItem != null)
                {
                    var transItem = new TransactionItem();
                    // A catalog match becomes a new line with an empty barcode, since the user
                    // gave an item number, not a scan.
                    transItem = ProcessBarcode.BuildTransactionFromVendor(vendorItem, "", SelectedTransactionHeaderID);
                    var nextPage = new LineItemDetail(transItem, this, SelectedTransactionHeaderID, SelectedVendorID);
                    await Navigation.PushModalAsync(nextPage);
                }
                else
                {
                    // With no local or catalog match, the user is asked whether to create the
                    // item; AddItem opens only on a yes.
                    bool go = await ProcessBarcode.HandleItemNotFound(BarcodeFinished.Text, this);
                    if (go)
                    {
                        var addNewItem = new AddItem(this, SelectedTransactionHeaderID, SelectedVendorID, BarcodeFinished.Text, true); 
                        await Navigation.PushModalAsync(addNewItem);
                    }
                    DestinationType = MainSettings.ScannerStateType.LineItemList;
                }
            }
        }

        /// <summary>
        /// Classifies the code in BarcodeFinished.Text against this invoice's lines and the
        /// vendor's catalog, then acts on the result. Every path ends in a page, a dialog or a
        /// popup; nothing is saved here.
        /// </summary>
        private async void FinishScan()
        {
            vendorItemsFound = new List<VendorItem>(); 
            var transactionItemFound = new List<TransactionItem>();

            var itemFound = ProcessBarcode.DetermineBarcodeStatus(BarcodeFinished.Text, 
                TransactionItemList.LineItemList, SelectedVendorID, SelectedTransactionHeaderID, 
                out transactionItemFound, out vendorItemsFound);

            switch (itemFound)
            {
                case ProcessBarcode.BarcodeStatus.OneFound:
                    var itemToAdd = new TransactionItem();
                    // The candidate line is built from the first match, carrying the scanned
                    // barcode, before anything is shown. Its PurchaseQty is needed for the local
                    // check below.
                    itemToAdd = ProcessBarcode.BuildTransactionFromVendor(vendorItemsFound.First(), BarcodeFinished.Text, SelectedTransactionHeaderID); 
                    // If a line with this order number and purchase quantity is already on the
                    // invoice, the user chooses between editing it and adding another; otherwise
                    // the candidate opens as a new line.
                    if (ProcessBarcode.IsBarcodeLocal(vendorItemsFound.First().OrderNumber, itemToAdd.PurchaseQty,
                        SelectedTransactionHeaderID, TransactionItemList.LineItemList, out var transactions))
                    {

                        await HandleLocalFound(transactions.ToList(), vendorItemsFound.First().OrderNumber, true);
                    }
                    else
                    {
                        var nextPage = new LineItemDetail(itemToAdd, this, SelectedTransactionHeaderID, SelectedVendorID);
                        await Navigation.PushModalAsync(nextPage);
                    }
                    break;
                case ProcessBarcode.BarcodeStatus.NoneFound:
                    var go = await ProcessBarcode.HandleItemNotFound(BarcodeFinished.Text, this);
                    if (go)
                    {
                        var addNewItem = new AddItem(this, SelectedTransactionHeaderID, SelectedVendorID, BarcodeFinished.Text, true); 
                        await Navigation.PushModalAsync(addNewItem, true);
                    }

                    DestinationType = MainSettings.ScannerStateType.LineItemList;
                    break;
                case ProcessBarcode.BarcodeStatus.MultipleFound:
                    // Several packages share the code, so the user picks one.
                    // HandlePackageSelection resumes the flow after the popup returns.
                    SelectProperPackage(vendorItemsFound);
                    break;
                case ProcessBarcode.BarcodeStatus.Ignore:
                    break;
            }
        }

        /// <summary>
        /// Does nothing on an empty list. Otherwise it asks whether to edit an existing line or add
        /// another, and any answer other than EDIT or ADD does nothing. For EDIT with one match the
        /// detail page opens on that line itself.
        /// </summary>
        private async Task HandleLocalFound(List<TransactionItem> transactionItemsFound, string von, bool isVon)
        {
            if (transactionItemsFound.Any())
            {
                // localItemFind == 'EDIT' or 'ADD'
                var localItemFind = await ProcessBarcode.HandleLocalItemsFound(this);
                if (localItemFind == "EDIT")
                {
                    if (transactionItemsFound.Count > 1)
                    {
                        ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                        foreach (var transactionItem in transactionItemsFound)
                        {
                            // Labels are cut to 20 characters plus the quantity. A 24-character
                            // name with quantity 3 shows its first 20 characters followed by "
                            // Qty(3)".
                            var newItem = new ListItem
                            {
                                VisibleName = Left(transactionItem.Name, 20) + " Qty(" + transactionItem.Quantity.ToString() + ")",
                                Id = transactionItem.Id
                            };
                            items.Add(newItem);
                        }

                        VonSelected = von; 
                        // should be handled by HandleItemSelected
                        var title = "Select item:";
                        var popup = new Popups.ListPick(title, items, HandleItemSelected, transactionItemsFound[0].PurchaseQty.ToString(), false, isVon); 
                        await Navigation.PushPopupAsync(popup, true); 
                    }
                    else
                    {
                        var nextPage = new LineItemDetail(transactionItemsFound.First(), this, SelectedTransactionHeaderID, SelectedVendorID);
                        await Navigation.PushModalAsync(nextPage);
                    }
                }
                else if (localItemFind == "ADD")
                {
                    var itemToAdd = new TransactionItem();
                    // The JSON round trip makes a separate object with the same field values, so
                    // edits on the detail page don't touch the instance in the list.
                    itemToAdd = Newtonsoft.Json.JsonConvert.DeserializeObject<TransactionItem>(Newtonsoft.Json.JsonConvert.SerializeObject(transactionItemsFound[0]));
                    // The copy's quantity and Id are cleared, so the detail page opens with no
                    // quantity and no existing line Id, and the listed line stays as it is.
                    itemToAdd.Quantity = 0;
                    itemToAdd.Id = 0;
                    var nextPage = new LineItemDetail(itemToAdd, this, SelectedTransactionHeaderID, SelectedVendorID);
                    await Navigation.PushModalAsync(nextPage);
                }
            }
        }
        /// <summary>
        /// Returns the first len characters, the whole string when it is shorter, or null for null.
        /// Example: Left("ABCDEFG", 3) gives "ABC", and Left("AB", 3) gives "AB".
        /// </summary>
        private string Left(string input, int len)
        {
            if (input != null)
            {
                if (input.Length < len)
                    return input;
                else
                    return input.Substring(0, len);
            }
            return null;
        }


        /// <summary>
        /// Queries the local store again by VonSelected instead of reusing the picker's list, then
        /// opens the line whose Id matches the selection. A null selection, a failed query or no
        /// match opens nothing. The non-VON path converts CompanyId to decimal, so it needs a
        /// numeric string.
        /// </summary>
        private async void HandleItemSelected(ListItem itemSelected, string CompanyId, bool stopScanning, bool isVon)
        {
            var itemsToEdit = new ObservableCollection<TransactionItem>();
            string err;
            bool found;
            if (!isVon)
            {
                found = DALLocal.FindLocalTransactionItem(SelectedTransactionHeaderID, VonSelected, out err, Convert.ToDecimal(CompanyId), out itemsToEdit);
            }
            else
            {
                found = DALLocal.FindLocalTransactionItem(SelectedTransactionHeaderID, VonSelected, out err, out itemsToEdit);
            }


            if (found)
            {
                foreach (var transactionItem in itemsToEdit)
                {
                    if (itemSelected != null && transactionItem.Id == itemSelected.Id)
                    {
                        var nextPage = new LineItemDetail(transactionItem, this, SelectedTransactionHeaderID, SelectedVendorID);
                        await Navigation.PushModalAsync(nextPage);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the code in BarcodeFinished.Text as a vendor item number, without checking this
        /// invoice's lines first. It opens a new line from a match, or offers to create the item
        /// when there is none.
        /// </summary>
        private async void FinishVonSearch()
        {
            var vendorItem = MasterDAL.VendorItemByItemNumber(BarcodeFinished.Text, SelectedVendorID);
            if (vendorItem != null)
            {
                var transItem = new TransactionItem();
                transItem = ProcessBarcode.BuildTransactionFromVendor(vendorItem, "", SelectedTransactionHeaderID);
                var nextPage = new LineItemDetail(transItem, this, SelectedTransactionHeaderID, SelectedVendorID);
                await Navigation.PushModalAsync(nextPage);
            }
            else
            {
                var go = await ProcessBarcode.HandleItemNotFound(BarcodeFinished.Text, this);
                if (go){
                    var addNewItem = new AddItem(this, SelectedTransactionHeaderID, SelectedVendorID, BarcodeFinished.Text, true); 
                    await Navigation.PushModalAsync(addNewItem);
                }
            }
        }

        /// <summary>
        /// Shows the packages in a picker, with each entry's GuidID set to its ItemPkgID. It then
        /// returns the package whose id equals ItemSelected at the moment the loop runs, or null
        /// when itemsFound is null or nothing matches.
        /// </summary>
        private async Task<ItemPkg> PickBarcode(List<ItemPkg> itemsFound)
        {
            if (itemsFound != null)
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (var itemPkg in itemsFound)
                {
                    var newItem = new ListItem();
                    newItem.VisibleName = itemPkg.Name;
                    newItem.GuidID = itemPkg.ItemPkgID;
                    items.Add(newItem);
                }

                var title = "Select item:";
                var popup = new ListPick(title, items, HandleBarcodeSelected, "", true, false);
                await Navigation.PushPopupAsync(popup,true); 
                foreach (var itemPkg in itemsFound)
                {
                    if (ItemSelected != null && itemPkg.ItemPkgID == ItemSelected.GuidID)
                    {
                        return itemPkg; 
                    }
                }
            }
            return null; 
        }

        /// <summary>
        /// Keeps the previous ItemSelected when the popup returns null. With stopScanning set, the
        /// scanner destination is reset to this page.
        /// </summary>
        private void HandleBarcodeSelected(ListItem itemSelected, string CompanyId, bool stopScanning, bool isVon)
        {
            if (itemSelected != null)
            {
                ItemSelected = itemSelected;
            }
            if (stopScanning)
            {
                DestinationType = MainSettings.ScannerStateType.LineItemList; 
            }
        }

        /// <summary>
        /// Each entry is labelled "Package-OrderNumber", carries the VendorItemID as GuidID for
        /// matching, and the vendor's default package is preselected. The push is not awaited, so
        /// the result arrives only through HandlePackageSelection.
        /// </summary>
        private void SelectProperPackage(List<VendorItem> vendorItemsFound)
        {
            ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
            var idx = 0;
            foreach (var vendorItemFound in vendorItemsFound)
            {
                var newItem = new ListItem();
                newItem.Id = idx++;
                newItem.VisibleName = vendorItemFound.Package + "-" + vendorItemFound.OrderNumber; 
                newItem.GuidID = vendorItemFound.VendorItemID;
                if (vendorItemFound.Default)
                {
                    newItem.Selected = true;
                }
                items.Add(newItem);
            }

            var title = "Select a package:";
            var popup = new ListPick(title, items, HandlePackageSelection, MainSettings.selectedCompany.CompanyId, true, false); 
            Navigation.PushPopupAsync(popup,true);

        }

        /// <summary>
        /// Resets the scanner destination, then finds the chosen package in vendorItemsFound by
        /// VendorItemID and continues with the first match through SetVendorItem. A null choice
        /// stops after the reset.
        /// </summary>
        private async void HandlePackageSelection(ListItem itemReturned, string CompanyID, bool stopScanning, bool isVon)
        {
            DestinationType = MainSettings.ScannerStateType.LineItemList;
            List<TransactionItem> transactionItemFound = new List<TransactionItem>();
            if (itemReturned != null)
            {
                foreach (var vendorItem in vendorItemsFound)
                {
                    if (vendorItem.VendorItemID == itemReturned.GuidID)
                    {
                        await SetVendorItem(vendorItem); 
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same entry handling as BarcodeScanned_OnCompleted, but ends in the item-number search
        /// instead of the barcode search.
        /// </summary>
        private void HandleVon(object sender, EventArgs e)
        {
            if (BarcodeScanned.Text != "")
            {
                if (BarcodeScanned.Text != null)
                {
                    BarcodeFinished.Text = BarcodeScanned.Text.Trim();
                    BarcodeScanned.Text = "";
                }
            }
            else
            {
                return;
            }

            FinishVonSearch();
        }

        private void BarcodeScanned_OnCompleted(object sender, EventArgs e)
        {
            if (BarcodeScanned.Text != "")
            {
                if (BarcodeScanned.Text != null)
                {
                    // The trimmed code moves to BarcodeFinished and the entry is cleared, so the
                    // next scan starts empty; an empty entry does nothing.
                    BarcodeFinished.Text = BarcodeScanned.Text.Trim();
                    BarcodeScanned.Text = "";
                }
            }
            else
            {
                return;
            }

            FinishScan();
        }

        /// <summary>
        /// Records the chosen vendor item, then checks for an existing line with the same
        /// VendorItemID and PurchaseQty, which is the same package. If one exists, the edit-or-add
        /// choice follows; if not, a new line is built with the scanned barcode.
        /// </summary>
        public async Task SetVendorItem(VendorItem _vendorItem)
        {
            vendorItemSelected = _vendorItem;
            var transactionsFound = new List<TransactionItem>(); 
            var localTrans = TransactionItemList.LineItemList.FirstOrDefault(t => t.VendorItemID == _vendorItem.VendorItemID && t.PurchaseQty == _vendorItem.PurchaseQuantity);
            if (localTrans != null)
            {
                transactionsFound.Add(localTrans);
                await HandleLocalFound(transactionsFound, localTrans.OrderNumber, true);
            }
            else
            {
                var nextPage = new LineItemDetail(
                    ProcessBarcode.BuildTransactionFromVendor(vendorItemSelected, BarcodeFinished.Text,
                        SelectedTransactionHeaderID), this, SelectedTransactionHeaderID, SelectedVendorID);
                await Navigation.PushModalAsync(nextPage);
            }

        }

        public void SetItem(TransactionItem transactionItem)
        {
            itemselected = transactionItem;
        }
        /// <summary>
        /// Compares by Id, so a line that only shares the first line's barcode is not first. An
        /// empty list gives false.
        /// </summary>
        public bool IsThisFirst(TransactionItem tI)
        {
            if (TransactionItemList.LineItemList.Count > 0)
            {
                if (tI.Id == TransactionItemList.LineItemList[0].Id)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Same Id rule as IsThisFirst, applied to the last line.
        /// </summary>
        public bool IsThisLast(TransactionItem tI)
        {
            if (TransactionItemList.LineItemList.Count > 0)
            {
                if (TransactionItemList.LineItemList[TransactionItemList.LineItemList.Count - 1].Id ==
                    tI.Id)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private void ReturnButton_OnClicked(object sender, EventArgs e)
        {
            // Pops the top modal page from the application's main navigation stack.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Opens the line after the one whose Id matches currentItem, in list order. Example: Ids
        /// 5, 8, 9 with current 8 opens 9. Nothing happens for the last line or an unknown Id. This
        /// page is hidden while the current modal is popped and the next detail is pushed.
        /// </summary>
        public async void MoveNext(TransactionItem currentItem)
        {

            bool ok = false;
            foreach (var existingTransItem in TransactionItemList.LineItemList)
            {
                if (ok)
                {
                    this.IsVisible = false;
                    await Navigation.PopModalAsync();
                    await Application.Current.MainPage.Navigation.PushModalAsync(startItemDisplay(existingTransItem)); 
                    this.IsVisible = true;
                    break;
                }
                if (existingTransItem.Id == currentItem.Id)
                {
                    ok = true;
                }
            }
        }






        /// <summary>
        /// The loop keeps the last index whose Id matches. Example: Ids 5, 8, 9 with current 9
        /// gives foundIndex 2, so the line with Id 8 opens.
        /// </summary>
        public async void MovePrevious(TransactionItem currentItem)
        {
  
            int foundIndex = -1;
            for (int i=0; i<TransactionItemList.LineItemList.Count; i++)
            {
                if (currentItem.Id == TransactionItemList.LineItemList[i].Id)
                {
                    foundIndex = i; 
                }
            }

            // Both conditions must hold: the line is not the first and has a line before it by
            // position.
            if (!IsThisFirst(currentItem) && (foundIndex > 0))
            {
                this.IsVisible = false;
                await Navigation.PopModalAsync();
                await Application.Current.MainPage.Navigation.PushModalAsync(startItemDisplay(TransactionItemList.LineItemList[foundIndex-1]));
                this.IsVisible = true;
            }
        }

        private LineItemDetail startItemDisplay(TransactionItem item)
        {
            LineItemDetail transactionPage = new LineItemDetail(item, this, SelectedTransactionHeaderID, SelectedVendorID);
            return transactionPage;
        }

        private void StartDetails(TransactionItem item)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(startItemDisplay(item));
        }

        /// <summary>
        /// The cast holds because UpdateList binds ItemsSource to the TransactionItem collection.
        /// </summary>
        private void LineItemView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            StartDetails((TransactionItem)e.Item);
        }

        /// <summary>
        /// Gives focus back to the entry when it loses it, unless the sender's exact runtime type
        /// is SoftkeyboardDisabledEntry; a GetType comparison does not match subclasses.
        /// </summary>
        private void BarcodeScanned_OnUnfocused(object sender, FocusEventArgs e)
        {
            if (sender.GetType() != typeof(Receiving.Controls.SoftkeyboardDisabledEntry))
            {
                BarcodeScanned.Focus();
            }    
        }

        private void BarcodeScanned_OnOnEnterPressed(object sender, EventArgs e)
        {
        }
    }
}
