/*
 * Runs a lottery receiving screen for one lottery type. On each appearance it loads or creates the
 * current invoice header, then opens popups for a shift number and, depending on the type, a
 * reference number or a POS sales figure. The popups call back into SetShift, SetReference and
 * SetPOSSales, which save entry [0] of the invoice list and close the popup; SetShift then moves
 * on to AfterShift. Scanned or typed barcodes go through FinishScan, which splits them into game,
 * pack and ticket parts and stores a line item under the current header. The scanner is switched
 * off before each popup is pushed and when the page disappears.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Receiving.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lottery : Receiving.Pages.ScanPage
    {
        /// <summary>
        /// When false, the next OnAppearing skips loading and the shift prompt and goes straight to
        /// AfterShift. OnAppearing then sets it back to true, so it affects only one appearance.
        /// </summary>
        public bool CheckShift;

        /// <summary>
        /// One LotteryInfo per MyLotteryType value, indexed by casting the enum to int, which
        /// assumes the enum values run from 0 to n-1. Every access in this page uses the slot for
        /// LotteryType.
        /// </summary>
        LotteryInfo[] LotteryInfoArray = new LotteryInfo[Enum.GetNames(typeof(MyLotteryType)).Length];

        /// <summary>
        /// Created once and reused each time the find button is pressed.
        /// </summary>
        FindPopup findPopup;
        private MyLotteryType LotteryType;
        /// <summary>
        /// One-shot flag set by HandleHistoryCommand. The next GetShift clears it and skips
        /// reloading and prompting.
        /// </summary>
        public bool ComingFromHistory = false;

        public Lottery(MyLotteryType lotteryType)
        {
            CheckShift = true;
            LotteryType = lotteryType;
            InitializeComponent();
            findPopup = new FindPopup(this);

            // Fills every slot so that indexing by any lottery type never returns null.
            for (int i = 0; i < Enum.GetNames(typeof(MyLotteryType)).Length; i++)
            {
                LotteryInfoArray[i] = new LotteryInfo();
            }

            LotteryTitle.Text = LotteryInfo.GetDBLotteryTitle(lotteryType);

        }

        protected override void SetScanData(string barcode)
        {
            BarcodeFinished.Text = barcode;
            FinishScan();
        }

        /// <summary>
        /// Start-of-screen sequence. If a shift is required, the shift popup comes first, and
        /// SetShift later continues to AfterShift. Otherwise AfterShift runs at once.
        /// </summary>
        private async void GetShift()
        {
            if (!ComingFromHistory)
            {
                LoadData();

                // Settings are read again on each appearance, so changes made elsewhere take
                // effect here.
                MainSettings.CurrentSettings = AppSettings.GetSettings();

                // Zero shifts per day counts as no shift tracking, even when ShiftRequired is set.
                if (MainSettings.CurrentSettings.ShiftRequired && MainSettings.CurrentSettings.ShiftsPerDay > 0)
                {
                    // A stored shift of 0 means no shift has been chosen yet, so the popup opens
                    // blank. Any other value opens the popup with that number and makes the label
                    // tappable to change it later.
                    if (LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber == 0)
                    {
                        await GetShiftNumber("");
                        // The label shows the value at the time the popup is pushed. SetShift
                        // writes it again once a shift is picked.
                        ShiftLabel.Text = "Shift # " + LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber.ToString();
                    }
                    else if (MainSettings.CurrentSettings.ShiftRequired)
                    {
                        await GetShiftNumber(LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber.ToString());
                        ShiftLabel.Text = "Shift # " + LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber.ToString();
                        SetupShiftLookup();
                    }
                    else
                    {
                        ShiftLabel.Text = "";
                    }

                }
                else
                {
                    AfterShift();
                }
            }
            else
            {
                ComingFromHistory = false;
            }
        }

        /// <summary>
        /// Makes sure this lottery type has at least one invoice. If there is none, a new completed
        /// header is inserted and the list is reloaded. The code then always works with entry [0].
        /// </summary>
        private void LoadData()
        {
            string message;
            LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList = DALLocal.GetAllInvoices(out message, LotteryInfo.GetDBLotteryType(LotteryType));

            if (LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList.Count >= 1)
            {
                LotteryInfoArray[(int)LotteryType].SelectedLotteryTransactionHeaderID = LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].HeaderId;
            }
            else
            {
                _ = LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList.Count;

                // The header is created as an already complete container with empty vendor fields,
                // so that entry [0] always exists.
                TransactionHeader transactionHeader = new TransactionHeader();
                transactionHeader.TransactionType = LotteryInfo.GetDBLotteryType(LotteryType);
                transactionHeader.TransactionComplete = true;
                transactionHeader.DateEntered = DateTime.Now.ToString();
                transactionHeader.VendorID = "";
                transactionHeader.VendorName = "";

                string insertMessage;
                DALLocal.InsertUpdateInvoice(out insertMessage, transactionHeader);

                // The list is read again, so entry [0] and its HeaderId come from storage.
                LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList = DALLocal.GetAllInvoices(out message, LotteryInfo.GetDBLotteryType(LotteryType));
                LotteryInfoArray[(int)LotteryType].SelectedLotteryTransactionHeaderID = LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].HeaderId;
            }
        }

        private void SetupShiftLookup()
        {
            // The guard stops repeat appearances from stacking tap handlers, each of which would
            // open its own shift popup.
            if (ShiftLabel.GestureRecognizers.Count == 0)
            {
                ShiftLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {

                        // Tapping has no effect until a shift number has been set.
                        if (LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber != 0)
                        {
                            await GetShiftNumber(LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber.ToString());
                        }
                    })
                });
            }
        }

        /// <summary>
        /// Only forwards to GetShift.
        /// </summary>
        private async void GetReferenceNumber()
        {
            GetShift();
        }

        /// <summary>
        /// Second step after the shift. Return and Sale ask for a reference number, Count asks for
        /// POS sales, and any other type gets no popup. The popup reports back through SetReference
        /// or SetPOSSales.
        /// </summary>
        private async void AfterShift()
        {
            if (LotteryType == MyLotteryType.Return || LotteryType == MyLotteryType.Sale)
            {
                // A null invoice number becomes "" before it is handed to the popup.
                if (string.IsNullOrEmpty(LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].InvoiceNumber))
                {
                    LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].InvoiceNumber = "";
                }

                GetReference getReferencePopup = new GetReference(this, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].InvoiceNumber);

                DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
                await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(getReferencePopup);
            }
            if (LotteryType == MyLotteryType.Count)
            {
                GetPOSSales getPOSSalesPopup = new GetPOSSales(this, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].POSSales);

                DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
                await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(getPOSSalesPopup);
            }
        }

        private async Task GetShiftNumber(String shift)
        {
            GetShift getShiftPopup = new GetShift(this, shift);

            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(getShiftPopup);
        }

        /// <summary>
        /// Callback from the POS sales popup. It restores the LotteryReceiving scanner state
        /// directly, while SetReference and SetShift set DestinationType instead.
        /// </summary>
        public void SetPOSSales(decimal posSales)
        {
            LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].POSSales = posSales;

            string insertMessage;
            DALLocal.InsertUpdateInvoice(out insertMessage, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0]);
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.LotteryReceiving);

            Navigation.PopPopupAsync();
        }

        public void SetReference(string referenceNumber)
        {
            DestinationType = MainSettings.ScannerStateType.LotteryReceiving;

            LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].InvoiceNumber = referenceNumber;

            string insertMessage;
            DALLocal.InsertUpdateInvoice(out insertMessage, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0]);

            Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Callback from the shift popup. It updates the label, saves the invoice and closes the
        /// popup.
        /// </summary>
        public void SetShift(int shiftNumber)
        {
            DestinationType = MainSettings.ScannerStateType.LotteryReceiving;

            LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber = shiftNumber;
            ShiftLabel.Text = "Shift # " + LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].ShiftNumber.ToString();

            string insertMessage;
            DALLocal.InsertUpdateInvoice(out insertMessage, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0]);

            Navigation.PopPopupAsync();

            // Runs after the pop, so the shift popup is followed by the reference or POS sales
            // popup.
            AfterShift();
        }

        protected override void OnAppearing()
        {
            DestinationType = MainSettings.ScannerStateType.LotteryReceiving;
            base.OnAppearing();

            // A true CheckShift runs the full sequence. A false one runs only AfterShift and is
            // then reset.
            if (CheckShift)
            {
                GetReferenceNumber();
            }
            else
            {
                CheckShift = true;
                AfterShift();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Keeps the scanner off while another page or popup covers this one.
            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
        }

        async void FindButton_OnClicked(object sender, EventArgs e)
        {
            FindButton.IsEnabled = false;

            // The button stays disabled for one second. FindCallback returns false, so the timer
            // fires only once. This stops a quick second tap from pushing the same popup again.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), FindCallback);

            DependencyService.Get<IMessage>().SetScannerState(MainSettings.ScannerStateType.Off);
            await Navigation.PushPopupAsync(findPopup);
        }

        bool FindCallback()
        {
            FindButton.IsEnabled = true;

            return false;
        }

        /// <summary>
        /// Callback from the find popup. Typed text takes the same path as a scanned barcode.
        /// </summary>
        public void HandleFindCommand(string dataToFind)
        {
            DestinationType = MainSettings.ScannerStateType.LotteryReceiving;
            BarcodeFinished.Text = dataToFind;

            FinishScan();
        }

        /// <summary>
        /// Splits the trimmed text by position: characters 0-2 are the game, 3-8 the pack and 9-11
        /// the ticket, and anything beyond 12 is ignored. For example, "123456789012" gives game
        /// "123", pack "456789" and ticket "012", while "12345" gives game "123" with empty pack
        /// and ticket.
        /// </summary>
        private void FinishScan()
        {
            if (BarcodeFinished.Text != null)
            {
                BarcodeFinished.Text = BarcodeFinished.Text.Trim();
            }

            if (!string.IsNullOrEmpty(BarcodeFinished.Text))
            {

                string game = "";
                string pack = "";
                string ticket = "";

                if (BarcodeFinished.Text.Length >= 3)
                {
                    game = BarcodeFinished.Text.Substring(0, 3);
                }
                else
                {
                    game = "";
                }
                if (BarcodeFinished.Text.Length >= 9)
                {
                    pack = BarcodeFinished.Text.Substring(3, 6);
                }
                else
                {
                    pack = "";
                }
                if (BarcodeFinished.Text.Length >= 12)
                {
                    ticket = BarcodeFinished.Text.Substring(9, 3);
                }
                else
                {
                    ticket = "";
                }

                TransactionItem transactionItem = new TransactionItem();

                // Text shorter than 3 characters leaves game empty, so nothing is looked up or
                // stored.
                if (!string.IsNullOrEmpty(game))
                {
                    LotteryInstantGame lott = MasterDAL.LotteryGameByGameNumber(game);

                    string insertMessage;

                    // An unknown game is still recorded, with price 0 and an empty name, after the
                    // prompts are hidden and the error sound plays.
                    if (lott == null)
                    {
                        NamePrompt.IsVisible = false;
                        TicketPricePrompt.IsVisible = false;
                        BarcodePrompt.IsVisible = false;
                        Status.Text = "Game not found";

                        DependencyService.Get<IMessage>().PlayPain();

                        transactionItem.Price = 0;
                        transactionItem.HeaderId = LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].HeaderId;
                        transactionItem.LotteryInstantGameNumber = game;
                        transactionItem.LotteryInstantGamePackNumber = pack;
                        transactionItem.LotteryInstantGameTicketNumber = ticket;
                        transactionItem.Name = "";

                        DALLocal.InsertUpdateLotteryReceivingTransactionByInstantGameNumber(out insertMessage, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].HeaderId, transactionItem, false);

                        return;
                    }
                    else
                    {
                        NamePrompt.IsVisible = true;
                        TicketPricePrompt.IsVisible = true;
                        BarcodePrompt.IsVisible = true;

                        // The name is cut to 24 characters. "C" formats the price as currency in
                        // the current culture.
                        NamePrompt.Text = "Name: " + Left(lott.Name, 24);
                        TicketPricePrompt.Text = "Ticket Price: " + lott.TicketPrice.ToString("C");
                        Status.Text = "Game found";

                        transactionItem.Price = lott.TicketPrice;
                        transactionItem.LotteryInstantGameID = lott.LotteryInstantGameID;
                        transactionItem.HeaderId = LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].HeaderId;
                        transactionItem.LotteryInstantGameNumber = game;
                        transactionItem.LotteryInstantGamePackNumber = pack;
                        transactionItem.LotteryInstantGameTicketNumber = ticket;
                        transactionItem.Name = lott.Name;

                        DALLocal.InsertUpdateLotteryReceivingTransactionByInstantGameNumber(out insertMessage, LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0].HeaderId, transactionItem, false);

                        var li = DALLocal.GetAllLineItems();

                    }
                }
            }
        }

        /// <summary>
        /// Returns at most len leading characters, and null stays null. For example, Left("Lucky",
        /// 24) returns "Lucky", and a 30-character name returns its first 24 characters.
        /// </summary>
        private string Left(String input, int len)
        {
            if (input != null)
            {
                if (input.Length < len)
                {
                    return input;
                }
                else
                {
                    return input.Substring(0, len);
                }
            }
            else
            {
                return null;
            }
        }

        public void HandleHistoryCommand(string game, string pack, string ticketNumber)
        {
            DestinationType = MainSettings.ScannerStateType.LotteryReceiving;
            // Rebuilds the barcode by joining the three parts, so FinishScan splits them again by
            // position. This only matches if the parts are 3, 6 and 3 characters long.
            BarcodeFinished.Text = game + pack + ticketNumber;

            FinishScan();

            // Set after the scan, so the next appearance of this page skips the reload and shift
            // prompts.
            ComingFromHistory = true;
        }

        async void HistoryButton_OnClicked(object sender, EventArgs e)
        {

            LotteryHist lotteryHistPage;
            // The history page gets the current invoice and this page, and it can call back into
            // HandleHistoryCommand.
            lotteryHistPage = new LotteryHist(LotteryInfoArray[(int)LotteryType]._LotteryInvoiceList[0], this);
            await Navigation.PushModalAsync(lotteryHistPage);
        }
    }
}
