/*
 * Checks that export writes one CSV row per payment for the bills within the list's date range and
 * shares the file, and that an empty range gives an alert and shares nothing. Bills are put
 * straight into Data, so export reads the store rather than bills built through the form.
 */
using System;
using System.IO;
using Elmefen.Models;
using Xamarin.Essentials;
using Xunit;

namespace Elmefen.Tests
{
    public class ExportTests : AppTest
    {
        private BillReceipt AddBill(string party, DateTime billDate, params BillPayment[] payments)
        {
            // Payments are copied into a new list per bill; CreatedBy "Sam" is what shows up in
            // the Created By column.
            var bill = new BillReceipt { Party = party, BillDate = billDate, CreatedBy = "Sam", Payments = new System.Collections.Generic.List<BillPayment>(payments) };
            Data.AddItemAsync(bill);
            return bill;
        }

        [Fact]
        public void ExportWritesThePaymentsOfTheFilteredBillsAndSharesTheFile()
        {
            var list = SignInAsSuperadmin();
            // "Late" is added first at 15:00 and "Early" second at 09:00, yet the expected rows
            // put Early first, so rows follow bill time, not insertion order.
            var late = AddBill("Late, Jr.", DateTime.Today.AddHours(15), new BillPayment { PaymentType = "Cash", Amount = 10 }, new BillPayment { PaymentType = "Card", Amount = 20, Ref = "C-1" });
            var early = AddBill("Early", DateTime.Today.AddHours(9), new BillPayment { PaymentType = "Cheque", Amount = 30 });
            // Two days back lies outside the default range, so this bill has no rows.
            AddBill("Old", DateTime.Today.AddDays(-2), new BillPayment { PaymentType = "Cash", Amount = 40 });

            list.ExportCommand.Execute(null);

            // Share.LastRequest is set only once export finishes, hence the wait.
            var request = WaitFor(() => Share.LastRequest);
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "export.csv");
            Assert.Equal(("Payments", path), (request.Title, request.File.FullPath));
            // The Date column shows only the day as dd/MM/yyyy, while Created On adds HH:mm.
            var today = DateTime.Today.ToString("dd/MM/yyyy");
            // Bill fields repeat on each payment row, empty fields stay blank, whole amounts print
            // without decimals (30), and a party with a comma is quoted.
            Assert.Equal(new[]
            {
                "Id,SNo Number,New SNO,Date,Bill Number,Gate Pass Number,Party Name,Contact Number,Refference,Payer Name,Payment Type,Amount,Payment Ref,Created By,Created On,Updated By",
                $"{early.Id},{early.BillNumber},,{today},,,Early,,,,Cheque,30,,Sam,{early.CreatedOn:dd/MM/yyyy HH:mm},",
                $"{late.Id},{late.BillNumber},,{today},,,\"Late, Jr.\",,,,Cash,10,,Sam,{late.CreatedOn:dd/MM/yyyy HH:mm},",
                $"{late.Id},{late.BillNumber},,{today},,,\"Late, Jr.\",,,,Card,20,C-1,Sam,{late.CreatedOn:dd/MM/yyyy HH:mm},",
            }, File.ReadAllLines(path));
        }

        [Fact]
        public void ExportWithNoBillsInTheFilterSharesNothing()
        {
            var list = SignInAsSuperadmin();
            AddBill("Old", DateTime.Today.AddDays(-2), new BillPayment { PaymentType = "Cash", Amount = 40 });

            list.ExportCommand.Execute(null);

            Assert.Equal("No data available to export", WaitForDialog("Alert").Message);
            // With nothing to export no share request is ever made.
            Assert.Null(Share.LastRequest);
        }
    }
}
