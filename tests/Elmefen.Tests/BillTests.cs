/*
 * Drives the bill workflow through its view models: adding a bill from the list, save validation,
 * the signature pad, the add/edit/delete permission checks, revising a bill into a new one, and
 * filtering the list. Each test signs in first, because the staff in GlobalData.Staff decides what
 * the commands may do. The tests share state through the Data store, the log of shown dialogs read
 * by Dialogs, and CurrentPage. Commands can finish after Execute returns, so results are read only
 * after WaitFor or WaitForDialog has seen them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elmefen.Models;
using Elmefen.ViewModels;
using Elmefen.Views;
using Phone;
using Xunit;

namespace Elmefen.Tests
{
    public class BillTests : AppTest
    {
        [Fact]
        public void AddBillFromTheList()
        {
            // The prefix must be stored before the bill is saved, because the bill number is this
            // prefix followed by the stored Id, e.g. Id 7 gives "ELM-7".
            Data.UpdateSetting("Prefix", "ELM-");
            var list = SignInAsSuperadmin();

            var stored = SaveNewBill(list, "Miller & Sons", 500, 250.5m);

            Assert.Equal("Bill added successully", Dialogs("Success").Single().Message);
            // Saving also refreshes list.Items, which now holds exactly the stored bill.
            Assert.Equal(stored.Id, Assert.Single(list.Items).Id);
            Assert.Equal("ELM-" + stored.Id, stored.BillNumber);
            Assert.Equal(("Miller & Sons", "Payer", "03001234567", "Super Admin"), (stored.Party, stored.PayerName, stored.ContactNumber, stored.CreatedBy));
            Assert.Equal(new[] { 500m, 250.5m }, stored.Payments.Select(p => p.Amount));
            // A non-empty Signature shows the bill went through the signature pad before it was
            // stored.
            Assert.False(string.IsNullOrEmpty(stored.Signature));
        }

        [Fact]
        public void SavingChecksPartyAndPayments()
        {
            var list = SignInAsSuperadmin();
            var bill = NewBill(list, "", 100);
            bill.SaveCommand.Execute(null);
            // The party check runs before any payment check, so this is the first alert.
            Assert.Equal("Party name is required", WaitForDialog("Alert").Message);

            bill.Receipt.Party = "Party";
            // With the party filled and no payments left, the next save fails on the payments rule
            // instead.
            bill.Payments.Clear();
            bill.SaveCommand.Execute(null);
            // The count is awaited before the next step so the alerts are logged in a known order.
            WaitFor(() => Dialogs("Alert").Count == 2);
            // The added payment row has no amount, which triggers the third, empty-amount alert.
            bill.AddPaymentTypeCommand.Execute(null);
            bill.SaveCommand.Execute(null);
            WaitFor(() => Dialogs("Alert").Count == 3);

            // Skip(1) drops the party alert already checked above.
            Assert.Equal(new[] { "Please add atleast one payment detail.", "One of payment amount is empty." }, Dialogs("Alert").Skip(1).Select(d => d.Message));
            Assert.IsType<NewItemPage>(CurrentPage);
        }

        [Fact]
        public async Task BlankSignatureStaysOnThePad()
        {
            var list = SignInAsSuperadmin();
            NewBill(list, "Party", 100).SaveCommand.Execute(null);

            // Saving the pad without drawing gives an alert, stays on the pad and stores no bill
            // for today.
            ViewModel<SignaturePadViewModel>().SaveCommand.Execute(null);

            WaitForDialog("Alert");
            Assert.IsType<Views.SignaturePad>(CurrentPage);
            Assert.Empty(await Data.GetItemsAsync(DateTime.Today, DateTime.Today, null));
        }

        [Fact]
        public void StaffWithoutAllowAddCannotOpenANewBill()
        {
            // AddStaff gives this staff the "sam"/"pw" credentials used by SignIn.
            AddStaff(new Staff { AllowAdd = false });
            SignIn("sam", "pw");

            ViewModel<ItemsViewModel>().AddItemCommand.Execute(null);

            // Without AllowAdd no form is pushed and the list stays on top.
            Assert.IsType<ItemsPage>(CurrentPage);
        }

        [Fact]
        public void EditWithAllowEditChangesTheBillInPlace()
        {
            var list = SignInAsSuperadmin();
            var stored = SaveNewBill(list, "Party", 100, 200);

            // A superadmin tapping a stored bill gets the edit form with save and delete panels
            // but without save-and-print.
            list.ItemTapped.Execute(stored);
            var bill = ViewModel<NewItemViewModel>();
            Assert.True(bill.ShowSavePanel && bill.ShowDeletePanel && !bill.ShowSavePrint);
            bill.Receipt.Party = "New Party";
            // Removing the 100 payment and adding 300 leaves 200 first and 300 last: new rows go
            // to the end.
            bill.DeletePaymentCommand.Execute(bill.Payments[0]);
            bill.AddPaymentTypeCommand.Execute(null);
            bill.Payments.Last().Amount = 300;
            bill.SaveCommand.Execute(null);
            // Editing also passes through the signature pad before the success dialog.
            Sign();
            WaitForDialog("Success");

            var updated = Data.GetItem(stored.Id.ToString());
            Assert.Equal(("New Party", "Super Admin"), (updated.Party, updated.UpdatedBy));
            Assert.Equal(new[] { 200m, 300m }, updated.Payments.Select(p => p.Amount));
            // The edit rewrites the same record in place, so the list still holds one bill.
            Assert.Single(list.Items);
        }

        [Fact]
        public void StaffWithoutAllowEditRevisesIntoANewBill()
        {
            // A default Staff lacks edit rights, so saving an opened bill revises it instead of
            // editing.
            AddStaff(new Staff());
            SignIn("sam", "pw");
            var list = ViewModel<ItemsViewModel>();
            var old = SaveNewBill(list, "Party", 100);

            list.ItemTapped.Execute(old);
            var bill = ViewModel<NewItemViewModel>();
            bill.Payments[0].Amount = 150;
            bill.SaveCommand.Execute(null);
            // The alert warns but does not stop the save; after signing, a second bill is added.
            Assert.Contains("not authorized to edit bill", WaitForDialog("Alert").Message);
            Sign();
            WaitFor(() => list.Items.Count == 2);

            var revised = Data.GetItem(old.Id.ToString());
            // The revision is the bill with the highest Id.
            var added = Data.GetItem(list.Items.Max(b => b.Id).ToString());
            // The old bill is marked revised, points at the new bill's number and keeps its old
            // 100 payment; only the new bill carries 150.
            Assert.Equal((true, added.BillNumber, "Sam"), (revised.IsRevised, revised.NewBillNumber, revised.UpdatedBy));
            Assert.Equal(100m, revised.Payments.Single().Amount);
            Assert.Equal((false, 150m), (added.IsRevised, added.Payments.Single().Amount));

            list.ItemTapped.Execute(revised);
            // Index 1 is read because index 0 holds the earlier not-authorized alert.
            Assert.Equal("You are not authorized to edit revised bill.", WaitFor(() => Dialogs("Alert").ElementAtOrDefault(1)).Message);
            Assert.IsType<ItemsPage>(CurrentPage);
        }

        [Fact]
        public void DeleteAsksAndNeedsAllowDelete()
        {
            var list = SignInAsSuperadmin();
            var stored = SaveNewBill(list, "Party", 100);
            list.ItemTapped.Execute(stored);
            var bill = ViewModel<NewItemViewModel>();

            // Host.Answers feeds the next confirmation; false cancels the delete, so the bill is
            // still stored.
            Host.Answers.Enqueue(false);
            bill.DeleteCommand.Execute(null);
            WaitForDialog("Alert");
            Assert.NotNull(Data.GetItem(stored.Id.ToString()));

            // AllowDelete is flipped off for one attempt and restored before the confirmed one, so
            // only the last call removes the bill.
            GlobalData.Staff.AllowDelete = false;
            bill.DeleteCommand.Execute(null);
            GlobalData.Staff.AllowDelete = true;
            Host.Answers.Enqueue(true);
            bill.DeleteCommand.Execute(null);

            WaitFor(() => list.Items.Count == 0);
            Assert.Equal(2, Dialogs("Alert").Count);
            Assert.Null(Data.GetItem(stored.Id.ToString()));
        }

        [Fact]
        public void FilterMatchesRefOrPartyWithinTheDates()
        {
            var list = SignInAsSuperadmin();
            // These bills skip the UI and leave BillDate unset; the counts below show such bills
            // fall within the list's default date range.
            Data.AddItemAsync(new BillReceipt { Party = "Alpha Traders", Ref = "R-1" });
            Data.AddItemAsync(new BillReceipt { Party = "Beta", Ref = "Alpha-9" });
            Data.AddItemAsync(new BillReceipt { Party = "Gamma", Ref = "R-3" });
            Data.AddItemAsync(new BillReceipt { Party = "Alpha Old", BillDate = DateTime.Today.AddDays(-3) });

            // "alpha" matches Party or Ref regardless of case: "Alpha Traders" by party and "Beta"
            // by Ref "Alpha-9"; "Alpha Old" is outside the dates, giving 2.
            list.Term = "alpha";
            list.SearchCommand.Execute(null);
            WaitFor(() => list.Items.Count == 2);
            // Moving FromDate back three days brings in "Alpha Old", giving 3.
            list.FromDate = DateTime.Today.AddDays(-3);
            list.SearchCommand.Execute(null);
            WaitFor(() => list.Items.Count == 3);
            // Ending the range yesterday excludes today's bills and leaves only "Alpha Old".
            list.ToDate = DateTime.Today.AddDays(-1);
            list.SearchCommand.Execute(null);

            Assert.Equal("Alpha Old", WaitFor(() => list.Items.Count == 1 ? list.Items[0] : null).Party);
        }
    }
}
