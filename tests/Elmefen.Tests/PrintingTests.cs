/*
 * Checks printed receipts and the amount-in-words helper. Each printer writes what it prints to a
 * text file named after it in Host.Printer.Folder; Paper reads that file back and Count counts how
 * often a piece of text appears, so tests can check both order and how many copies printed.
 */
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Elmefen.Services;
using Elmefen.ViewModels;
using Phone;
using Xunit;

namespace Elmefen.Tests
{
    public class PrintingTests : AppTest
    {
        private static string Paper(string printer)
        {
            var path = Path.Combine(Host.Printer.Folder, printer + ".txt");
            // A missing file means nothing was printed; returning "" keeps every count at zero.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private static int Count(string text, string part)
        {
            // n matches split the text into n+1 pieces, e.g. "a-b-c" on "-" gives 3 pieces and 2
            // matches.
            return text.Split(part).Length - 1;
        }

        [Fact]
        public void SaveAndPrintPrintsTheCustomerThenTheOfficeCopy()
        {
            Data.UpdateSetting("Printer", "Printer1");
            Data.UpdateSetting("PrintTitle", "Elmefen Flour Mills");
            Data.UpdateSetting("AddressLine1", "Mill Road");
            var list = SignInAsSuperadmin();
            // The 1250.5 payment becomes a cheque with a reference; the 100 stays cash.
            var bill = NewBill(list, "Party", 1250.5m, 100);
            bill.Payments[0].PaymentType = "Cheque";
            bill.Payments[0].Ref = "CHQ-77";

            bill.PrintCommand.Execute(null);
            Sign();
            WaitForDialog("Success");

            var paper = Paper("Printer1");
            // Both copy headings follow the same control prefix, and the customer copy prints
            // first.
            Assert.True(paper.IndexOf("\u001ba\u0001CUSTOMER COPY\n") < paper.IndexOf("\u001ba\u0001OFFICE COPY\n"));
            // Each line appears once per copy, so twice in all; the party line appears twice per
            // copy. Amounts print with two decimals, the cheque ref on its own line, and the total
            // 1250.50 + 100.00 = 1350.50 is spelled out with paisa.
            foreach (var line in new[] { "Elmefen Flour Mills\n", "Mill Road\n", "Party Name".PadRight(12) + " : Party\n", "Contact #".PadRight(12) + " : 03001234567\n",
                "S.No ".PadRight(12) + " : " + bill.Receipt.BillNumber + "\n", "Cheque No".PadRight(12) + " : 1250.50\nCHQ-77\n", "Cash".PadRight(12) + " : 100.00\n",
                "Total".PadRight(12) + " : 1350.50\n", "One Thousand Three Hundred Fifty Rupees and Fifty Paisa\n", "Payer\n", "SOFTWARE IS ON DEMO MODE\n" })
            {
                Assert.Equal(2 * (line.StartsWith("Party Name") ? 2 : 1), Count(paper, line));
            }
            // One image per copy.
            Assert.Equal(2, Count(paper, "[image: "));
            // Exactly one prompt comes between the two copies.
            Assert.Equal("Please cut paper and press ok to print office copy", Dialogs("Printer").Single().Message);
            // The loading indicator is cleared once printing ends.
            Assert.Null(UserDialogs.Instance.LoadingMessage);
        }

        [Fact]
        public void ReprintPrintsTheChosenDuplicate()
        {
            Data.UpdateSetting("Printer", "Printer2");
            var list = SignInAsSuperadmin();
            list.ItemTapped.Execute(SaveNewBill(list, "Party", 100));
            var bill = ViewModel<NewItemViewModel>();

            // "Mill Copy" picks the duplicate office copy and "Customer Copy" the duplicate
            // customer copy; the third reprint has no queued answer, and the demo line appearing
            // only twice shows it printed nothing.
            Host.Answers.Enqueue("Mill Copy");
            bill.RePrintCommand.Execute(null);
            Host.Answers.Enqueue("Customer Copy");
            bill.RePrintCommand.Execute(null);
            bill.RePrintCommand.Execute(null);

            WaitFor(() => Dialogs("Print").Count == 3);
            var paper = Paper("Printer2");
            Assert.True(paper.IndexOf("DUPLICATE OFFICE COPY") < paper.IndexOf("DUPLICATE CUSTOMER COPY"));
            Assert.Equal(2, Count(paper, "SOFTWARE IS ON DEMO MODE"));
            Assert.Equal("Cancel, Mill Copy, Customer Copy", Dialogs("Print")[0].Message);
            Assert.Null(UserDialogs.Instance.LoadingMessage);
        }

        [Fact]
        public void WithNoPrinterTheErrorReachesTheUser()
        {
            // No Printer setting is stored here, so connecting fails.
            var list = SignInAsSuperadmin();
            var bill = NewBill(list, "Party", 100);

            bill.PrintCommand.Execute(null);
            Sign();
            WaitForDialog("Success");

            // Both copies fail with an error, yet the bill is still saved and listed.
            Assert.Equal(2, Dialogs("Error").Count);
            Assert.Contains("Unable to connect to printer", Dialogs("Error")[0].Message);
            Assert.Empty(Directory.GetFiles(Host.Printer.Folder));
            Assert.Single(list.Items);
        }

        [Theory]
        [InlineData("0.00", "Zero Rupees")]
        [InlineData("17.00", "Seventeen Rupees")]
        [InlineData("90.00", "Ninety Rupees")]
        [InlineData("305.00", "Three Hundred Five Rupees")]
        [InlineData("123456789.05", "Twelve Crore Thirty Four Lakh Fifty Six Thousand Seven Hundred Eighty Nine Rupees and Five Paisa")]
        public void AmountInWords(string amount, string words)
        {
            // Large amounts use crore (10,000,000) and lakh (100,000): 123456789 is 12 crore, 34
            // lakh, 56 thousand, 789; the decimals give paisa, and .00 adds no paisa part.
            Assert.Equal(words, new Util().ConvertToWords(amount));
        }
    }
}
