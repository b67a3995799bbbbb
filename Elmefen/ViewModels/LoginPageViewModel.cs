/*
 * Checks the entered credentials and, on success, stores the signed-in staff in GlobalData.Staff,
 * whose permission flags the other view models read. It then resets navigation to the items page.
 * A match with the superadmin credentials from app settings takes precedence over a staff record
 * returned by the data store.
 */
using Elmefen.Models;
using Elmefen.Services;
using Prism.Navigation;
using Prism.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        private readonly IPageDialogService pageDialogService;

        public Command LoginCommand { get; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The store is resolved from DependencyService on each access, not injected through the
        /// constructor.
        /// </summary>
        public IDataStore<BillReceipt> Data => DependencyService.Get<IDataStore<BillReceipt>>();
        public LoginPageViewModel(INavigationService navigationService,IPageDialogService pageDialogService)
            : base(navigationService)
        {
            Title = "Login Page";
            LoginCommand = new Command(OnLoginClicked);
            this.pageDialogService = pageDialogService;
        }



        async void OnLoginClicked(object obj)
        {
            // The settings are read on every click, so a changed setting takes effect at the next
            // login attempt.
            string superadminUsername = Data.GetAppSetting("Username", "superadmin");
            string superadminPassword = Data.GetAppSetting("Password", "<default-password>");
            // If either field is empty, nothing happens and no message is shown.
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                // The staff lookup runs before the superadmin check and also for superadmin
                // credentials, but its result is used only when those credentials don't match.
                var user = Data.LoginUser(Username, Password);
                if (Username.Equals(superadminUsername) && Password.Equals(superadminPassword))
                {
                    // The superadmin gets every permission flag set to true, so no gated menu or
                    // command is refused.
                    GlobalData.Staff = new Staff
                    {
                        Active = true,
                        AllowAdd = true,
                        AllowEdit = true,
                        AllowSettings=true,
                        AllowDelete = true,
                        Name = "Super Admin",
                        Username = "superadmin",
                        Password = "superadmin",
                        AllowUserManagement=true
                    };
                    // The leading slash makes this an absolute Prism navigation that replaces the
                    // stack, so going back does not return to the login page.
                    await NavigationService.NavigateAsync("/PrismMasterDetailPage/NavigationPage/ItemsPage");
                }else if(user != null)
                {
                    GlobalData.Staff = user;
                    await NavigationService.NavigateAsync("/PrismMasterDetailPage/NavigationPage/ItemsPage");
                }
                else
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "Invalid username or password", "Ok");
                }

            }
        }

       
    }
}
