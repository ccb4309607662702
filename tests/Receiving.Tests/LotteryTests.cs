/*
 * Drives the lottery screens through the Phone helpers and checks what the local database holds
 * after each step. The constructor readies the app and opens the Lottery menu, so each test starts
 * there. Header and Packs read back the one header of a lottery kind and its lines.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Receiving.Tests
{
    /// <summary>
    /// Lottery (job 11) on the sample master of Demo Market Co, which requires shifts and enables
    /// lottery, activation on receipt and counts.
    /// </summary>
    public class LotteryTests
    {
        public LotteryTests()
        {
            // Ready signs on and refreshes the master only when the store and master version
            // aren't already in place, so building this class for each test stays cheap.
            Phone.Ready();
            Phone.Tap("[button] Lottery");
        }

        /// <summary>
        /// Single throws unless exactly one invoice of that lottery type exists, so a header left
        /// behind by an earlier step makes the lookup fail.
        /// </summary>
        static TransactionHeader Header(MyLotteryType kind) =>
            DALLocal.GetAllInvoices(out string error, LotteryInfo.GetDBLotteryType(kind)).Single();

        /// <summary>
        /// Looks the header up again on every call, so it follows whatever header the app holds at
        /// that moment.
        /// </summary>
        static TransactionItem[] Packs(MyLotteryType kind) =>
            DALLocal.GetLineItemsForInvoice(out string error, Header(kind).HeaderId, true).ToArray();

        [Fact]
        public void PacksAreReceivedLookedUpKeptAndUploaded()
        {
            // The menu must show Activate disabled and Count enabled before receipt is opened.
            Assert.Contains("[button, disabled] Lottery Activate", Phone.Screen);
            Assert.Contains("[button] Lottery Count", Phone.Screen);
            Phone.Tap("Lottery Receipt");
            Assert.StartsWith("== GetShift ==", Phone.Screen);
            // The shift typed here is the 3 checked below on the header's ShiftNumber.
            Phone.Type("[entry]", "3");

            // The tuple check below reads this scan as game 456, pack 123456 and ticket 078, with
            // price 5.
            Phone.Do("scan 456123456078");
            Assert.Contains("Name: Cash Blast", Phone.Screen);
            var pack = Packs(MyLotteryType.Receiving).Last();
            Assert.Equal(("456", "123456", "078", 5m), (pack.LotteryInstantGameNumber, pack.LotteryInstantGamePackNumber, pack.LotteryInstantGameTicketNumber, pack.Price));
            Assert.Equal(3, Header(MyLotteryType.Receiving).ShiftNumber);

            // A game missing from the master shows the message and plays the error sound.
            Phone.Do("scan 000111111000");
            Assert.Contains("Game not found", Phone.Screen);
            Assert.True(Phone.Printed("[sound] error.wav"));

            // History, then the game's name, reopens the received pack on the Lottery page.
            Phone.Tap("History");
            Phone.Tap("Cash Blast");
            Assert.StartsWith("== Lottery ==", Phone.Screen);
            Assert.Contains("Name: Cash Blast", Phone.Screen);

            Phone.BackToMenu();
            Phone.Tap("Upload");
            Phone.Tap("[button] Upload");
            Assert.True(Phone.Shows("== Menu =="));
            // Received returns the newest file, ordered by name, whose name holds the text.
            string sent = File.ReadAllText(Phone.Received("_Transactions_"));
            Assert.Contains("\"LotteryInstantGamePackNumber\":\"123456\"", sent);
            // After the upload no receipt header is left in the local database.
            Assert.Empty(DALLocal.GetAllInvoices(out string error, "LotteryReceipt"));
        }

        [Fact]
        public void ReturnAsksForAReferenceAndCountForThePosSales()
        {
            Phone.Tap("Lottery Return");
            // Return asks for the shift first; the reference then typed is stored as the header's
            // InvoiceNumber.
            Phone.Type("[entry]", "1");
            Assert.StartsWith("== GetReference ==", Phone.Screen);
            Phone.Type("[entry]", "4321");
            Assert.Equal("4321", Header(MyLotteryType.Return).InvoiceNumber);
            Phone.Back();

            Phone.Tap("Lottery Count");
            Phone.Type("[entry]", "1");
            Assert.StartsWith("== GetPOSSales ==", Phone.Screen);
            Phone.Type("[entry]", "250.50");
            Assert.Equal(250.50m, Header(MyLotteryType.Count).POSSales);
            // A five-digit scan on a count gives game 789 with empty pack and ticket numbers.
            Phone.Do("scan 78912");
            var pack = Packs(MyLotteryType.Count).Last();
            Assert.Equal(("789", "", ""), (pack.LotteryInstantGameNumber, pack.LotteryInstantGamePackNumber, pack.LotteryInstantGameTicketNumber));
        }
    }
}
