/*
 * Checks staff management: adding a user with validation, signature and permissions, editing while
 * keeping or replacing the signature, and the required username and password. OpenUsers signs in
 * as superadmin and opens the users list, whose view model each test then drives.
 */
using System.Linq;
using System.Threading.Tasks;
using Elmefen.Models;
using Elmefen.ViewModels;
using Elmefen.Views;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace Elmefen.Tests
{
    public class UserTests : AppTest
    {
        private StaffPageListViewModel OpenUsers()
        {
            SignInAsSuperadmin();
            Menu(m => m.UsersCommand);
            return ViewModel<StaffPageListViewModel>();
        }

        [Fact]
        public void AddStaffWithSignatureAndPermissionsWhoCanThenSignIn()
        {
            var users = OpenUsers();
            users.AddItemCommand.Execute(null);
            // An empty form fails on the name first.
            ViewModel<NewStaffViewModel>().SaveCommand.Execute(null);
            Assert.Equal("Name is required", WaitForDialog("Alert").Message);

            // The form's entries are in the order name, username, password.
            var entries = Entries(CurrentPage);
            entries[0].Text = "Sara";
            entries[1].Text = "sara";
            entries[2].Text = "pw1";
            // Only allowEdit is ticked, so AllowDelete stays false in the stored staff.
            CurrentPage.FindByName<CheckBox>("allowEdit").IsChecked = true;
            ViewModel<NewStaffViewModel>().SaveCommand.Execute(null);
            // A new user must sign before being stored.
            Sign();

            Assert.Equal("User added successully", WaitForDialog("Success").Message);
            var staff = WaitFor(() => users.Items.SingleOrDefault());
            Assert.Equal(("Sara", "sara", "pw1", true, false), (staff.Name, staff.Username, staff.Password, staff.AllowEdit, staff.AllowDelete));
            Assert.False(string.IsNullOrEmpty(staff.Signature));
            Assert.IsType<StaffPageList>(CurrentPage);
            // Signing in with the new credentials shows the stored user can log in.
            Menu(m => m.LogoutCommand);
            SignIn("sara", "pw1");
            ViewModel<ItemsViewModel>();
            Assert.Equal(staff.Id, GlobalData.Staff.Id);
        }

        [Fact]
        public void EditStaffKeepsOrReplacesTheSignature()
        {
            var staff = AddStaff(new Staff { Signature = "old" });
            var users = OpenUsers();

            users.ItemTapped.Execute(WaitFor(() => users.Items.SingleOrDefault()));
            Entries(CurrentPage)[0].Text = "Samuel";
            // Answering false to the save question skips the signature pad and keeps the old
            // signature.
            Host.Answers.Enqueue(false);
            ViewModel<NewStaffViewModel>().SaveCommand.Execute(null);
            WaitForDialog("Success");
            var kept = Data.GetStaff(staff.Id.ToString());
            Assert.Equal(("Samuel", "old"), (kept.Name, kept.Signature));

            users.ItemTapped.Execute(WaitFor(() => users.Items.SingleOrDefault(s => s.Name == "Samuel")));
            // Answering true sends the user to the pad, and the new drawing replaces "old".
            Host.Answers.Enqueue(true);
            ViewModel<NewStaffViewModel>().SaveCommand.Execute(null);
            Sign();
            WaitFor(() => Dialogs("Success").Count == 2);
            Assert.NotEqual("old", Data.GetStaff(staff.Id.ToString()).Signature);
        }

        [Fact]
        public async Task UsernameAndPasswordAreRequired()
        {
            OpenUsers().AddItemCommand.Execute(null);
            var form = ViewModel<NewStaffViewModel>();

            // Fields are set on the model directly; each save stops on the first missing field,
            // username then password, and nothing is stored.
            form.Staff.Name = "Sara";
            form.SaveCommand.Execute(null);
            form.Staff.Username = "sara";
            form.SaveCommand.Execute(null);

            WaitFor(() => Dialogs("Alert").Count == 2);
            Assert.Equal(new[] { "Username is required", "Password is required" }, Dialogs("Alert").Select(d => d.Message));
            Assert.IsType<NewStaffPage>(CurrentPage);
            Assert.Empty(await Data.GetStaffAsync());
        }
    }
}
