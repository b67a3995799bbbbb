using System.Linq;
using System.Windows.Input;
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

            var master = Assert.IsType<PrismMasterDetailPage>(App.MainPage);
            Assert.IsType<ItemsPage>(Assert.IsType<NavigationPage>(master.Detail).CurrentPage);
            Assert.True(GlobalData.Staff.AllowUserManagement);
        }

        [Fact]
        public void StoredActiveStaffSignsIn()
        {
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
            var menu = (PrismMasterDetailPageViewModel)App.MainPage.BindingContext;

            ((ICommand)menu.UsersCommand).Execute(null);
            ((ICommand)menu.SettingsCommand).Execute(null);
            Assert.IsType<ItemsPage>(CurrentPage);

            GlobalData.Staff.AllowUserManagement = true;
            ((ICommand)menu.UsersCommand).Execute(null);
            Assert.IsType<StaffPageList>(CurrentPage);

            GlobalData.Staff.AllowSettings = true;
            menu = (PrismMasterDetailPageViewModel)App.MainPage.BindingContext;
            ((ICommand)menu.SettingsCommand).Execute(null);
            Assert.IsType<SettingsPage>(CurrentPage);
        }

        [Fact]
        public void MenuShowsPaymentsAndLogsOut()
        {
            SignInAsSuperadmin();
            var menu = (PrismMasterDetailPageViewModel)App.MainPage.BindingContext;
            ((ICommand)menu.UsersCommand).Execute(null);

            menu = (PrismMasterDetailPageViewModel)App.MainPage.BindingContext;
            ((ICommand)menu.PaymentsCommand).Execute(null);
            Assert.IsType<ItemsPage>(CurrentPage);

            menu = (PrismMasterDetailPageViewModel)App.MainPage.BindingContext;
            ((ICommand)menu.LogoutCommand).Execute(null);
            Assert.IsType<LoginPage>(CurrentPage);
            Assert.True(CurrentPage.IsPlatformEnabled);
            SignInAsSuperadmin();
            Assert.Empty(App.MainPage.Navigation.ModalStack);
        }
    }
}
