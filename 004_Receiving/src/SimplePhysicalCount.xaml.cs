/*
 * Drives a store physical-count screen: a scanned or searched barcode is trimmed, looked up in the
 * pricebook and then in the local count records for the selected store, and the matching or new
 * record becomes LocalItem. Keypad buttons build a pending quantity string in
 * LocalItem.NewQuantityToAdd through AppendText and SetLocalValue. OK, Enter, or the next scan
 * while text is pending commits it through Closing. Closing adds it to the stored quantity, or
 * replaces the quantity when MainSettings.AllScans is set, clamps the result at zero and writes
 * the record through DALLocal. The scanner is switched off when the page disappears or the find
 * popup opens.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimplePhysicalCount
    {
        #region Fields

        private Popups.FindPopup findPopup;
        private SimpleItemPkg itemFound = new SimpleItemPkg();
        /// <summary>
        /// The count record being edited. It becomes the BindingContext on each rebuild, and
        /// ProcessItemPkg swaps in a stored record when one already exists for the scanned barcode.
        /// </summary>
        private SimplePhysicalCountData LocalItem = new SimplePhysicalCountData();
        /// <summary>
        /// Static, so the value is shared by every instance of this page; it is set true on each
        /// start.
        /// </summary>
        public static bool BKeypadVisible;

        #endregion

        #region Constructors

        public SimplePhysicalCount()
        {
            findPopup = new Popups.FindPopup(this);
        }

        #endregion

        #region Methods

        protected override void OnAppearing()
        {
            // The scanner state is set before the base appearance logic runs, and the view is
            // rebuilt only after that.
            DestinationType = MainSettings.ScannerStateType.SimplePhysicalCount;
            base.OnAppearing();
            SimplePhysicalCountStart();
        }

        protected override void OnDisappearing()
        {
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled; the modal pop is started without
            // being awaited.
            Navigation.PopModalAsync();
            return true;
        }

        protected override void SetScanData(string barcode)
        {
            // The work runs on the UI thread because it reads and writes entries and labels.
            Device.BeginInvokeOnMainThread(() =>
            {
                ReturnFocus();
                // A quantity still typed in the entry is committed to the previous item before the
                // new barcode replaces it, so switching items does not lose a pending count.
                if (!String.IsNullOrEmpty(Quantity.Text))
                {
                    SetLocalValue(Quantity.Text);
                    Closing(Quantity);
                }

                BarcodeFinished.Text = barcode;
                FinishScan();
            });
        }

        public void SimplePhysicalCountStart()
        {
            // The page is rebuilt every time it appears, so controls and their state start fresh
            // on each visit; the find popup created in the constructor keeps its reference to this
            // page.
            // Each rebuild registers its names again, so it needs a fresh name scope.
            SetValue(Xamarin.Forms.Internals.NameScope.NameScopeProperty, new Xamarin.Forms.Internals.NameScope());
            InitializeComponent();
            string message;
            MainSettings.Load(out message);
            // In all-scans mode each entry is the count itself, so the running total and its
            // prompt are hidden.
            if (MainSettings.AllScans)
            {
                AlreadyCountedPrompt.IsVisible = false;
                QuantityCounted.IsVisible = false;
                QuantityPrompt.Text = "Cnt:";
            }

            Name.IsVisible = true;
            BindingContext = LocalItem;
            Quantity.Focus();
            BKeypadVisible = true;
            ReturnFocus();
        }

        public void Closing(Entry sourceButton)
        {
            // Only a pending string that parses as a decimal is applied; otherwise the code skips
            // straight to clearing the entry and refreshing the display.
            if (!string.IsNullOrEmpty(LocalItem.NewQuantityToAdd) && decimal.TryParse(LocalItem.NewQuantityToAdd, out _))
            {
                // Example in additive mode: stored 5 with pending "-2" gives 3, while "-8" gives
                // -3, which the clamp below raises to 0. In all-scans mode a pending "7" simply
                // sets the quantity to 7.
                if (MainSettings.AllScans)
                {
                    try
                    {
                        LocalItem.Quantity = Convert.ToDecimal(LocalItem.NewQuantityToAdd);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        LocalItem.Quantity += Convert.ToDecimal(LocalItem.NewQuantityToAdd);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (LocalItem.Quantity < 0)
                    LocalItem.Quantity = 0;
                // Clearing the pending text keeps the same amount from being applied twice on a
                // later commit.
                LocalItem.NewQuantityToAdd = "";

                LocalItem.Barcode = Barcode.Text;
                LocalItem.Name = Name.Text;
                LocalItem.StoreID = MainSettings.selectedStore.StoreID;

                // A null or whitespace-only barcode skips the write, so a quantity entered before
                // any scan stays only in memory.
                if (LocalItem.Barcode != null)
                {
                    if (!string.IsNullOrEmpty(LocalItem.Barcode.Trim()))
                    {
                        string m;
                        var result =
                            DALLocal.InsertSimplePhysicalCountRecord(out m, LocalItem, MainSettings.AllScans);
                        switch (result)
                        {
                            case DALLocal.AddUpdateResult.Created:
                                Status.Text = "New Physical Count created.";
                                break;
                            case DALLocal.AddUpdateResult.Updated:
                                // The new total is appended directly after the message text.
                                Status.Text = "Physical Count updated." + LocalItem.Quantity;
                                break;
                            case DALLocal.AddUpdateResult.Error:
                                Status.Text = "Error " + m;
                                break;
                        }
                    }
                    else
                        Status.Text = "Ignored empty barcode";
                }
                else
                    Status.Text = "Ignored empty barcode";
            }

            Quantity.Text = "";
            QuantityCounted.Text = LocalItem.Quantity.ToString();
            Name.IsVisible = true;
            // The entry is set to the same colour that StartEditing uses.
            sourceButton.BackgroundColor = Color.Cornsilk;
            ReturnFocus();
        }

        public void ReturnFocus()
        {
            Quantity.Focus();
        }

        public void HandleFindCommand(string dataToFind)
        {
            DestinationType = MainSettings.ScannerStateType.SimplePhysicalCount;
            // Searched text is handled exactly like a scanned barcode, with the scanner state set
            // back to this page's value first.
            BarcodeFinished.Text = dataToFind;
            FinishScan();
        }

        private void FinishScan()
        {
            // Trimming first keeps stray whitespace out of the pricebook lookup and out of the
            // local record lookup, which also reads this label.
            if (BarcodeFinished.Text != null) BarcodeFinished.Text = BarcodeFinished.Text.Trim();

            if (!string.IsNullOrEmpty(BarcodeFinished.Text))
            {
                itemFound = MasterDAL.FindSimpleItemPkgGivenBarcode(BarcodeFinished.Text);

                if (itemFound == null)
                {
                    DependencyService.Get<IMessage>().PlayPain();
                    Status.Text = "Item not found in pricebook";
                    // An unknown barcode still gets a record. A placeholder package named "Not in
                    // Pricebook" carries the barcode, and the same barcode is copied into the
                    // Barcode label.
                    var item = new SimpleItemPkg {barcode = Barcode.Text = BarcodeFinished.Text, name = "Not in Pricebook"};
                    ProcessItemPkg(item);
                }
                else
                    ProcessItemPkg(itemFound);
            }

            ReturnFocus();
        }

        public void ProcessItemPkg(SimpleItemPkg selectedItemPkg)
        {
            string m;
            // The lookup is keyed on the store and the trimmed barcode label, not on the package's
            // own barcode, and only the first match is used.
            var matchFound =
                DALLocal.FindExistingSimplePhysicalCountRecord(out m, MainSettings.selectedStore.StoreID,
                    BarcodeFinished.Text);

            if (matchFound != null && matchFound.Count > 0)
            {
                LocalItem = matchFound[0];
                Barcode.Text = matchFound[0].Barcode;
                Name.Text = matchFound[0].Name;
                QuantityCounted.Text = matchFound[0].Quantity.ToString();
                Status.Text = "Found Current Item";
                StartEditing();
                ReturnFocus();
            }
            else
            {
                // With no stored record, the current LocalItem object is reused with its quantity
                // reset to zero, so the next commit counts up from nothing.
                LocalItem.Quantity = 0;
                Name.Text = LocalItem.Name = selectedItemPkg.name;
                Barcode.Text = LocalItem.Barcode = selectedItemPkg.barcode;
                Quantity.Text = "";
                QuantityCounted.Text = "";
                Status.Text = "No Current Item Found.";
                StartEditing();
                ReturnFocus();
            }

            ReturnFocus();
        }

        private void Quantity_Changed(object sender, TextChangedEventArgs e)
        {
            DependencyService.Get<IMessage>().PlayClick();
        }

        private void NotFound()
        {
            // Marks the current barcode as an unknown item with a zero quantity and shows "Not
            // Found" in the barcode label.
            LocalItem.Barcode = Barcode.Text = BarcodeFinished.Text;
            Quantity.Text = "0";
            LocalItem.Quantity = 0;
            QuantityCounted.Text = "";
            LocalItem.Name = Name.Text = "Not in Pricebook";

            Name.IsVisible = true;
            BarcodeFinished.Text = "Not Found";
            ReturnFocus();
        }

        private async void FindButton_OnClicked(object sender, EventArgs e)
        {
            {
                FindButton.IsEnabled = false;
                // The button stays disabled for one second to block repeated taps; the callback
                // returns false, so the timer fires only once.
                Device.StartTimer(TimeSpan.FromMilliseconds(1000), FindCallback);
                DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
                await Navigation.PushPopupAsync(findPopup);
            }
        }

        private bool FindCallback()
        {
            FindButton.IsEnabled = true;
            return false;
        }

        #endregion

        private void StartEditing()
        {
            Quantity.BackgroundColor = Color.Cornsilk;
        }

        private void Quantity_OnClicked(object sender, EventArgs e)
        {
            StartEditing();
        }

        public void SetLocalValue(string text)
        {
            if (text == null)
                return;
            // A leading dollar sign triggers removal of every dollar sign in the string, so "$12"
            // becomes "12".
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
                Quantity.Text = "";
                if (text != ".")
                {
                    LocalItem.NewQuantityToAdd = "";
                    Quantity.Text = "";
                }
            }
            finally
            {
                // Whatever the try or catch did, these lines leave the pending value and the entry
                // both holding the stripped text, an empty string included, and stamp the selected
                // store's ID.
                LocalItem.StoreID = MainSettings.selectedStore.StoreID;
                LocalItem.NewQuantityToAdd = text;
                Quantity.Text = text;
            }
        }


        private void AppendText(object sender)
        {
            // A second decimal point is ignored. Otherwise the button's text is appended, so a
            // pending "1." plus "5" becomes "1.5".
            if (((Button) sender).Text.Contains(".") && Quantity.Text.Contains("."))
                return;
            Quantity.Text = LocalItem.NewQuantityToAdd = LocalItem.NewQuantityToAdd + ((Button) sender).Text;
            SetLocalValue(Quantity.Text);
        }


        private void HandleOk(object sender, EventArgs e)
        {
            SetLocalValue(Quantity.Text);
            Closing(Quantity);
        }

        private void PlusMinus_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Zero is left as it is. Text that is not a number throws, and the entry is then
                // cleared.
                var val = Convert.ToDecimal(Quantity.Text);
                if (val != 0)
                {
                    val = -val;
                }

                SetLocalValue(val.ToString());
            }
            catch (Exception)
            {
                if (Quantity != null) Quantity.Text = "";
            }
        }

        /// <summary>
        /// Pressing Enter in the entry commits the value the same way the OK button does.
        /// </summary>
        private void Quantity_OnCompleted(object sender, EventArgs e)
        {
            HandleOk(sender, e);
        }
    }
}
