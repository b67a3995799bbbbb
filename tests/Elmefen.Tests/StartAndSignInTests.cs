/*
 * Checks startup, sign-in, the menu's permission gates and logout. The signed-in staff lives in
 * GlobalData.Staff; the menu commands read its flags when they run, so changing a flag on it takes
 * effect on the next command.
 */
using System.Linq;
using Elmefen.Models;
using Elmefen.ViewModels;
using Elmefen.Views;
using Xamarin.Forms;
using Xunit;

namespace Elmefen.Tests
{
    public class StartAndSignInTests : AppTest
    {
        [Fact]
        public void StartOpensTheLoginPage()
        {
            Assert.IsType<LoginPage>(App.MainPage);
            Assert.Equal("Login Page", App.MainPage.Title);
        }

        [Fact]
        public void SuperadminSignsIntoTheListInsideTheMenu()
        {
            SignInAsSuperadmin();

            // After sign-in the main page becomes a master-detail page whose navigation stack
            // shows the bill list.
            var master = Assert.IsType<PrismMasterDetailPage>(App.MainPage);
            Assert.IsType<ItemsPage>(Assert.IsType<NavigationPage>(master.Detail).CurrentPage);
            Assert.True(GlobalData.Staff.AllowUserManagement);
        }

        [Fact]
        public void StoredActiveStaffSignsIn()
        {
            // AddStaff stores this staff with the "sam"/"pw" credentials.
            var staff = AddStaff(new Staff());

            SignIn("sam", "pw");

            ViewModel<ItemsViewModel>();
            Assert.Equal(staff.Id, GlobalData.Staff.Id);
        }

        [Theory]
        [InlineData("wrong", true)]
        [InlineData("pw", false)]
        public void WrongPasswordOrInactiveStaffIsRefused(string password, bool active)
        {
            // A wrong password on an active staff and the right password on an inactive one both
            // get the same refusal and leave no staff signed in.
            AddStaff(new Staff { Active = active });

            SignIn("sam", password);

            Assert.Equal("Invalid username or password", WaitForDialog("Alert").Message);
            Assert.IsType<LoginPage>(App.MainPage);
            Assert.Null(GlobalData.Staff);
        }

        [Fact]
        public void MenuOpensUsersAndSettingsOnlyWithTheirPermissions()
        {
            AddStaff(new Staff());
            SignIn("sam", "pw");
            ViewModel<ItemsViewModel>();

            // A default Staff has neither users nor settings rights, so both commands leave the
            // list on top.
            Menu(m => m.UsersCommand);
            Menu(m => m.SettingsCommand);
            Assert.IsType<ItemsPage>(CurrentPage);

            GlobalData.Staff.AllowUserManagement = true;
            Menu(m => m.UsersCommand);
            Assert.IsType<StaffPageList>(CurrentPage);

            GlobalData.Staff.AllowSettings = true;
            Menu(m => m.SettingsCommand);
            Assert.IsType<SettingsPage>(CurrentPage);
        }

        [Fact]
        public void MenuShowsPaymentsAndLogsOut()
        {
            SignInAsSuperadmin();
            Menu(m => m.UsersCommand);

            Menu(m => m.PaymentsCommand);
            Assert.IsType<ItemsPage>(CurrentPage);

            // Logout returns to an enabled login page, and signing in again leaves no modal pages
            // behind.
            Menu(m => m.LogoutCommand);
            Assert.IsType<LoginPage>(CurrentPage);
            Assert.True(CurrentPage.IsPlatformEnabled);
            SignInAsSuperadmin();
            Assert.Empty(App.MainPage.Navigation.ModalStack);
        }
    }
}
