/*
 * Runs a physical inventory count screen: each scanned or looked-up barcode is matched against the
 * pricebook, the chosen package is loaded as the current count line, and the quantity typed in is
 * saved against one local PhysicalCount transaction header. OnAppearing calls PhysicalCountStart,
 * which makes sure that header exists and asks for a shift number when settings require one. A
 * scan first saves any pending quantity through SetLocalValue and Closing, then FinishScan
 * resolves the barcode to zero, one or several packages. Several packages go through a list popup
 * whose answer comes back through HandleItemPkgSelection. LocalItem is the page's binding context
 * and carries the count between these steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Receiving.Popups;
using Receiving.Pages;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalCount : ScanPage
    {
        /// <summary>
        /// PhysicalCount headers from the local store; the code always treats index 0 as the
        /// current count's header.
        /// </summary>
        ObservableCollection<TransactionHeader> _invoiceList = new ObservableCollection<TransactionHeader>();

        private FindPopup findPopup;

        /// <summary>
        /// Packages from the latest barcode lookup. The list popup's item ids are indexes into this
        /// list, so it must not change while that popup is open.
        /// </summary>
        List<ItemPkg> itemsFound = new List<ItemPkg>();

        /// <summary>
        /// Line being counted. It is the page's BindingContext, and ProcessItemPkg may swap it for
        /// a row already saved for this header.
        /// </summary>
        TransactionItemPkgCount LocalItem = new TransactionItemPkgCount();

        private ListPick listPick;

        int SelectedTransactionHeaderID;

        /// <summary>
        /// Guards SetScanData so a second scan that arrives while one is still being handled is
        /// dropped.
        /// </summary>
        bool InScanData = false;

        /// <summary>
        /// Set by HandleHistoryCommand so that the next OnAppearing keeps the item loaded from
        /// history on screen instead of resetting the form.
        /// </summary>
        bool ComingFromHistory = false;

        public string FindResult;

        public static bool BKeypadVisible = false;

        public PhysicalCount()
        {
            InitializeComponent();

            findPopup = new FindPopup(this);
        }

        protected override void OnAppearing()
        {
            DestinationType = MainSettings.ScannerStateType.PhysicalCount;
            base.OnAppearing();

            PhysicalCountStart();

            string ErrString;
            MainSettings.Load(out ErrString);

            // Only one return from history is honoured; the flag is cleared so later appearances
            // reset the form again.
            if(!ComingFromHistory)
            {
                SetInitialState(true);
            }
            else
            {
                ComingFromHistory = false;
            }

            if (Quantity.IsVisible)
                ReturnFocus();
        }

        /// <summary>
        /// Saves an entry still in progress when both the barcode and quantity fields hold text, so
        /// leaving the page does not lose it.
        /// </summary>
        private void SaveVisibleContents()
        {
            if (!string.IsNullOrEmpty(Barcode.Text) && !string.IsNullOrEmpty(Quantity.Text))
            {
                SetLocalValue(Quantity.Text);
                Closing();
            }
        }

        protected override void OnDisappearing()
        {
            SaveVisibleContents();

            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
        }

        /// <summary>
        /// Hides every edit control; clearStatus is false for NotFound so its "not found" message
        /// stays visible.
        /// </summary>
        private void SetInitialState(bool clearStatus)
        {
            Minus.IsVisible = Plus.IsVisible = false;

            AlreadyCountedPrompt.IsVisible = PriceLabel.IsVisible = Quantity.IsVisible = QuantityPrompt.IsVisible =
                SellQty.IsVisible = Package.IsVisible = NamePrompt.IsVisible = BarcodePrompt.IsVisible = false;

            if (clearStatus)
                Status.Text = "";

            DependencyService.Get<IMessage>().HideKeyboard();

        }

        private void SetEditState()
        {
            Minus.IsVisible = Plus.IsVisible = true; 

            PriceLabel.IsVisible = Quantity.IsVisible = QuantityPrompt.IsVisible =
                SellQty.IsVisible = Package.IsVisible = NamePrompt.IsVisible = BarcodePrompt.IsVisible = true;

            // In AllScans mode the entry replaces the count, so the already-counted prompt is
            // hidden; otherwise the entry is added to the existing count.
            if (MainSettings.AllScans)
            {
                AlreadyCountedPrompt.IsVisible = false;
                QuantityPrompt.Text = "Count:";
            }
            else
            {
                AlreadyCountedPrompt.IsVisible = true;

                QuantityPrompt.Text = "Add:";
            }
        }

        protected override void SetScanData(string barcode)
        {
            if (InScanData == false)
            {
                InScanData = true;

                try
                {
                    // A quantity left in the entry belongs to the previous item and is saved
                    // before the new barcode replaces it.
                    if (!string.IsNullOrEmpty(Quantity.Text))
                    {
                        SetLocalValue(Quantity.Text);
                        Closing();
                    }

                    BarcodeFinished.Text = barcode;

                    FinishScan(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    InScanData = false;
                }
            }
        }

        /// <summary>
        /// Binds LocalItem, sets the prompts, ensures a header exists, and only then reads
        /// _invoiceList[0] for the shift, because LoadData fills that list.
        /// </summary>
        public async void PhysicalCountStart()
        {
            BindingContext = LocalItem;

            string tmpStatus;
            MainSettings.Load(out tmpStatus);

            if (MainSettings.AllScans)
            {
                AlreadyCountedPrompt.IsVisible = false;
                QuantityPrompt.Text = "Count:";
            }
            else
            {
                AlreadyCountedPrompt.IsVisible = true;

                QuantityPrompt.Text = "Add:";
            }

            LoadData();

            MainSettings.CurrentSettings = AppSettings.GetSettings();
            // The tap handler is added before the prompt, so tapping the shift label can reopen
            // the shift popup later.
            if (MainSettings.CurrentSettings.ShiftRequired == true)
            {
                SetupShiftLookup();
            }

            if (MainSettings.CurrentSettings.ShiftRequired == true && MainSettings.CurrentSettings.ShiftsPerDay > 0)
            {
                await GetShiftNumber(_invoiceList[0].ShiftNumber.ToString());
                ShiftLabel.Text = "Shift # " + _invoiceList[0].ShiftNumber.ToString();

                if (MainSettings.CurrentSettings.ShiftRequired == true)
                {
                    ShiftLabel.Text = "Shift # " + _invoiceList[0].ShiftNumber.ToString();
                }
                else
                {
                    ShiftLabel.Text = "";
                }
            }
        }

        private void SetupShiftLookup()
        {
            // OnAppearing calls this on every visit; checking the count stops a second tap
            // recognizer from being added.
            if (ShiftLabel.GestureRecognizers.Count == 0)
            {
                ShiftLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        if (_invoiceList[0].ShiftNumber != 0)
                            await GetShiftNumber(_invoiceList[0].ShiftNumber.ToString());
                    })
                });
            }
        }

        async Task GetShiftNumber(string shift)
        {
            GetShift getShiftPopUp = new GetShift(this, shift);

            // Scanning is turned off while the popup is shown; SetShift and TurnOnScanning set
            // DestinationType back to PhysicalCount.
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
            await PopupNavigation.PushAsync(getShiftPopUp);
        }

        public void TurnOnScanning()
        {
            DestinationType = MainSettings.ScannerStateType.PhysicalCount;
        }

        /// <summary>
        /// Stores the shift on the current header, persists it, updates the label and closes the
        /// top popup.
        /// </summary>
        public void SetShift(int shiftNumber)
        {
            DestinationType = MainSettings.ScannerStateType.PhysicalCount;

            _invoiceList[0].ShiftNumber = shiftNumber;
            ShiftLabel.Text = "Shift # " + _invoiceList[0].ShiftNumber.ToString();
            DALLocal.InsertUpdateInvoice(out string ErrString, _invoiceList[0]);
            Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Stores the text as the pending quantity. A leading "$" triggers removal of every "$", so
        /// "$12" becomes "12"; empty text leaves the pending value unchanged.
        /// </summary>
        public void SetLocalValue(string text)
        {
                if (text.StartsWith("$"))
                {
                    text = text.Replace("$", "");
                }
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    LocalItem.NewQuantityToAdd = text;
                    Quantity.Text = text;
                }
            }
            catch (Exception)
            {
                LocalItem.NewQuantityToAdd = "";
                if(text != ".")
                {
                    Quantity.Text = "";
                }
            }

        }


        public void Closing()
        {
            // Saves only when a product is loaded (Barcode set) and a quantity that reads as a
            // number is pending; otherwise it just returns focus to the entry.
            if (LocalItem != null && LocalItem.Barcode != "" && LocalItem.Barcode != null && LocalItem.NewQuantityToAdd != "" && LocalItem.NewQuantityToAdd != null && decimal.TryParse(LocalItem.NewQuantityToAdd, out _))
            {
                if (MainSettings.AllScans)
                {
                    // Text such as "." or "abc" never gets here, as the check above reads it first.
                    LocalItem.Count = Convert.ToDecimal(LocalItem.NewQuantityToAdd == "" ? "0" : LocalItem.NewQuantityToAdd);
                }
                else
                {
                    LocalItem.Count += Convert.ToDecimal(LocalItem.NewQuantityToAdd == "" ? "0" : LocalItem.NewQuantityToAdd);
                    if (LocalItem.Count < 0) LocalItem.Count = 0;
                }
                // The pending value is cleared before saving so that the next Closing does not
                // apply the same amount again.
                LocalItem.NewQuantityToAdd = "";
                RefreshValues();
                string ErrString;

                DALLocal.AddUpdateResult AddResult = DALLocal.InsertUpdateTransactionCountByBarcode(out ErrString, SelectedTransactionHeaderID, LocalItem, MainSettings.AllScans);

                if (AddResult == DALLocal.AddUpdateResult.Created)
                    Status.Text = "New Item created.";
                else if (AddResult == DALLocal.AddUpdateResult.Updated)
                    Status.Text = "Item updated.";
                else if (AddResult == DALLocal.AddUpdateResult.Error)
                    Status.Text = "Error " + ErrString;

                Quantity.Text = "";
            }
            ReturnFocus();
        }

        public void ReturnFocus()
        {
            // Runs on the main thread because it can be called from scan and popup callbacks. It
            // clears the entry and puts the focus back on it.
            Device.BeginInvokeOnMainThread(() =>
            {
                Quantity.Unfocus();
                Task.Delay(200);
                Quantity.Text = "";
                Quantity.Focus();
            });
        }

        /// <summary>
        /// Exactly one stored header is reused. With none, or with more than one, a new completed
        /// header is inserted and the list is read again, and the first entry becomes the current
        /// header.
        /// </summary>
        private void LoadData()
        {
            _invoiceList = DALLocal.GetAllInvoices(out var ErrString, "PhysicalCount");

            if (_invoiceList.Count == 1)
            {
                SelectedTransactionHeaderID = _invoiceList[0].HeaderId;
                return;
            }

            TransactionHeader transactionHeader = new TransactionHeader();
            transactionHeader.TransactionType = "PhysicalCount";
            transactionHeader.TransactionComplete = true;
            transactionHeader.DateEntered = DateTime.Now.ToString();
            transactionHeader.VendorID = "";
            transactionHeader.VendorName = "";

            DALLocal.InsertUpdateInvoice(out string Err, transactionHeader);

            _invoiceList = DALLocal.GetAllInvoices(out var ErrString2, "PhysicalCount"); ;

            SelectedTransactionHeaderID = _invoiceList[0].HeaderId;
        }

        public void HandleFindCommand(string dataToFind)
        {
            DestinationType = MainSettings.ScannerStateType.PhysicalCount;

            BarcodeFinished.Text = dataToFind;

            SetScanData(dataToFind);
        }

        /// <summary>
        /// The sell quantity narrows the lookup to the package that was counted, so a barcode
        /// shared by several packages needs no list popup.
        /// </summary>
        public void HandleHistoryCommand(string barcode, decimal sellQty)
        {
            DestinationType = MainSettings.ScannerStateType.PhysicalCount;

            BarcodeFinished.Text = barcode;

            FinishScan(true, sellQty);

            ComingFromHistory = true;
        }

        /// <summary>
        /// itemReturned.Id is the index that SelectTheSellingPackage gave the package in
        /// itemsFound.
        /// </summary>
        private void HandleItemPkgSelection(ListItem itemReturned, string companyID, bool stopScanning, bool isVon)
        {
            if(itemReturned != null)
                ProcessItemPkg((int)itemReturned.Id);
            if (stopScanning)
                DestinationType = MainSettings.ScannerStateType.PhysicalCount;
        }

        private void FinishScan(bool IncludeSellingQty, decimal sellingQty = 1)

        {
            if (!string.IsNullOrEmpty(BarcodeFinished.Text))
            {
                if(IncludeSellingQty == false)
                    itemsFound = MasterDAL.ItemPkgsByBarcode(BarcodeFinished.Text);
                else
                    itemsFound = MasterDAL.ItemPkgsByBarcodeAndSellQty(BarcodeFinished.Text, sellingQty);

                // The early return keeps BarcodeFinished.Text, because ProcessItemPkg reads it
                // when the popup answer arrives.
                if (itemsFound.Count > 1)
                {
                        SelectTheSellingPackage();
                        return;
                }
                else if (itemsFound.Count == 1)
                {
                    // ProcessItemPkg is called before BarcodeFinished.Text is cleared at the end,
                    // since it looks up earlier counts by that barcode.
                    ProcessItemPkg(itemsFound[0]);
                    ReturnFocus();
                }
                else
                {
                    Status.Text = "Item not found in pricebook";

                    NotFound();
                }
            }
            else
            {
                Status.Text = "Item not found in pricebook";

                NotFound();
            }

            BarcodeFinished.Text = "";
        }

        private async void SelectTheSellingPackage()
        {
            // Ids run 0, 1, 2 in the same order as itemsFound, and the first package is
            // preselected.
            int index = 0;
            ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
            foreach (var itemPkg in itemsFound)
            {
                ListItem listItem = new ListItem();

                listItem.Id = index;
                listItem.VisibleName = itemPkg.Package;

                if (listItem.Id == 0)
                    listItem.Selected = true;

                items.Add(listItem);
                index += 1;
            }

            listPick = new ListPick("Select a item:", items, HandleItemPkgSelection, null, true, false);

            // The list is not pushed if any popup is already open; in that case the scan ends with
            // no package chosen.
            bool anyPopUpPagesAreDisplayed = PopupNavigation.PopupStack.Count > 0;

            if (!anyPopUpPagesAreDisplayed)
                await PopupNavigation.PushAsync(listPick);
        }

        /// <summary>
        /// Polls once a second until the given picker reports a selection.
        /// </summary>
        private async Task WaitOnSelectionReturned(ListPickTest listPick)
        {
            while (listPick.SelectedItem == null)
            {
                await Task.Delay(1000);
            }
        }

        public void ProcessItemPkg(int packageIndex)
        {
            ProcessItemPkg(itemsFound[packageIndex]);
        }

        /// <summary>
        /// An existing row for this header, barcode and sell quantity is reused so that counts
        /// build on it; otherwise a new line starts at zero from pricebook data.
        /// </summary>
        public void ProcessItemPkg(ItemPkg selectedItemPkg)
        {
            var foundItemsInTransactionAlready = DALLocal.FindAlreadyScannedPhysicalCountItemInvoice(out var ErrString, SelectedTransactionHeaderID, BarcodeFinished.Text, selectedItemPkg.SellQuantity);

            if (foundItemsInTransactionAlready != null && foundItemsInTransactionAlready.Count > 0)
            {
                LocalItem = foundItemsInTransactionAlready[0];
                Status.Text = "Found Current Item";
                Quantity.Text = "";

                RefreshValues();
                StartEditing();
            }
            else
            {
                LocalItem.Count = 0m;

                Status.Text = "No previous count found, item found in pricebook.";
                Quantity.Text = "";

                SetCurrentItem(selectedItemPkg.ItemPkgID, selectedItemPkg.Package, selectedItemPkg.Name, selectedItemPkg.Barcode, selectedItemPkg.Cost, selectedItemPkg.Price, 1, selectedItemPkg.SellQuantity);
            }

            BarcodeScanned.Text = "";
        }

        /// <summary>
        /// Clearing Barcode makes Closing skip saving until a valid item is loaded, and PlayPain
        /// gives an audible cue.
        /// </summary>
        private void NotFound()
        {
            LocalItem.Cost = 0;
            LocalItem.Name = "";
            LocalItem.Price = 0;
            LocalItem.Barcode = "";
            LocalItem.PurchaseQty = 0;
            LocalItem.SellQty = 0;
            LocalItem.GP = 0;
            LocalItem.Package = "";

            SetInitialState(false);
            BarcodeFinished.Text = "Not Found";
            DependencyService.Get<IMessage>().PlayPain();

            RefreshValues();
        }

        /// <summary>
        /// Returns at most len characters from the start of input, and null stays null. Example: a
        /// name of 25 characters is cut to its first 18.
        /// </summary>
        private string Left(string input, int len)
        {
            if (input == null)
                return null;

            if (input.Length < len)
                return input;
            else
                return input.Substring(0, len);
        }

        /// <summary>
        /// Fills LocalItem from the pricebook package, computes GP from cost and price, and
        /// switches to edit mode. Any exception leaves the fields partly set but still returns
        /// focus.
        /// </summary>
        private void SetCurrentItem(string itemPkgId, string packageName, string name, string barcode, decimal cost, decimal price, decimal purchaseQty, decimal sellQty)
        {
            try
            {
                LocalItem.Cost = (decimal)cost;
                LocalItem.ItemPkgID = itemPkgId;
                LocalItem.Name = Left(name, 18);
                LocalItem.Price = (decimal)price;
                LocalItem.Package = Left(packageName, 10);
                LocalItem.Barcode = (string)barcode;
                LocalItem.PurchaseQty = (decimal)purchaseQty;
                LocalItem.SellQty = (decimal)sellQty;
                LocalItem.Count = 0;
                LocalItem.GP = (decimal)GPCalculations.SimpleCalculateGP(LocalItem.Cost, LocalItem.Price);
                LocalItem.HeaderId = SelectedTransactionHeaderID;
                RefreshValues();
                StartEditing();
            }
            catch (Exception)
            { }

            ReturnFocus();
        }

        public void RefreshValues()
        {
            BindingContext = LocalItem;
        }

        /// <summary>
        /// The button is disabled for one second so a double tap cannot push findPopup twice.
        /// </summary>
        private async void FindButton_OnClicked(object sender, EventArgs e)
        {
            FindButton.IsEnabled = false;

            Device.StartTimer(TimeSpan.FromMilliseconds(1000), FindCallback);

            await PopupNavigation.PushAsync(findPopup);
        }

        private bool FindCallback()
        {
            FindButton.IsEnabled = true;
            // Returning false makes the timer fire only once.
            return false;
        }

        /// <summary>
        /// Example: cost 1.25, price 2.00 and quantity 4 give 5.00 and 8.00, formatted as currency
        /// in the current culture.
        /// </summary>
        public void CalculateExtendedValues(TransactionItem item, Label ExtendedCost, Label ExtendedPrice)
        {
            item.ExtendedCost = item.Cost * item.Quantity;
            ExtendedCost.Text = item.ExtendedCost.ToString("C");
            item.ExtendedRetail = item.Price * item.Quantity;
            ExtendedPrice.Text = item.ExtendedRetail.ToString("C");
        }

        private async void StartEditing()
        {
            SetEditState();
            // Cornsilk marks the quantity entry as the active field.
            Quantity.BackgroundColor = Color.Cornsilk;

            ReturnFocus();
        }

        private void Quantity_OnClicked(object sender, EventArgs e)
        {
            StartEditing();
        }

        /// <summary>
        /// The pending entry is saved first. The history page gets the current header and this
        /// page, and it can come back through HandleHistoryCommand.
        /// </summary>
        private async void HistoryButton_Clicked(object sender, EventArgs e)
        {
            SaveVisibleContents();
            Quantity.Text = "";
            CountHist countHistPage = new CountHist(_invoiceList[0], this);
            await this.Navigation.PushModalAsync(countHistPage);
        }

        private void Minus_Clicked(object sender, EventArgs e)
        {
            // A pending value that is not a whole number, such as "2.5" or "", becomes 0, so Minus
            // then gives "-1" and Plus gives "1". Example: "3" becomes "2" after Minus.
            int num;
            try
            {
                num = Convert.ToInt32(LocalItem.NewQuantityToAdd);
            }
            catch
            {
                num = 0;
            }
            num--;
            LocalItem.NewQuantityToAdd = num.ToString();
            Quantity.Text = LocalItem.NewQuantityToAdd;
        }

        private void Plus_Clicked(object sender, EventArgs e)
        {
            int num;
            try
            {
                num = Convert.ToInt32(LocalItem.NewQuantityToAdd);
            }
            catch
            {
                num = 0;
            }
            num++;
            LocalItem.NewQuantityToAdd = num.ToString();
            Quantity.Text = LocalItem.NewQuantityToAdd;
        }

        /// <summary>
        /// Pressing Enter in the entry saves the pending quantity.
        /// </summary>
        private void Quantity_Completed(object sender, EventArgs e)
        {
            Closing();
        }

        private void Quantity_Changed(object sender, TextChangedEventArgs e)
        {
        }
    }
}
