using Elmefen.Models;
using Prism.Commands;
using Prism.Navigation;
using System;

namespace Elmefen.ViewModels
{
    /// <summary>
    /// Runs the side-menu commands. Payments, users and settings navigate with absolute URIs that
    /// rebuild the master-detail shell around the chosen page. Users and settings need
    /// AllowUserManagement and AllowSettings in GlobalData.Staff. Logout uses a relative navigation
    /// to LoginPage.
    /// </summary>
    public class PrismMasterDetailPageViewModel : ViewModelBase
    {
        
        public DelegateCommand SettingsCommand { get; set; }
        public DelegateCommand LogoutCommand { get; set; }
        public DelegateCommand UsersCommand { get; set; }
        public DelegateCommand PaymentsCommand { get; set; }
       

        public PrismMasterDetailPageViewModel(INavigationService navigationService)
            :base(navigationService)
        {
            SettingsCommand = new DelegateCommand(OnSettingsCommandExecuted);
            PaymentsCommand = new DelegateCommand(PaymentsCommandExecuted);
            LogoutCommand = new DelegateCommand(OnLogoutCommandExecuted);
            UsersCommand = new DelegateCommand(OnUsersCommandExecuted);
        }

     

        private async void OnUsersCommandExecuted()
        {
            // Without the permission flag the command does nothing and shows no message.
            if(GlobalData.Staff.AllowUserManagement)
            await NavigationService.NavigateAsync("/PrismMasterDetailPage/NavigationPage/StaffPageList");
        }

        private async void OnLogoutCommandExecuted()
        {
            // GlobalData.Staff is left as it is; the next successful login replaces it.
            await NavigationService.NavigateAsync("LoginPage");
        }

        private async void PaymentsCommandExecuted()
        {
            await NavigationService.NavigateAsync("/PrismMasterDetailPage/NavigationPage/ItemsPage");
        }

        private async void OnSettingsCommandExecuted()
        {
            if(GlobalData.Staff.AllowSettings)
            await NavigationService.NavigateAsync("/PrismMasterDetailPage/NavigationPage/SettingsPage");
        }

    }
}
