/*
 * Keeps the staff in an observable collection that is cleared and refilled from the store each
 * time the page is navigated to. It opens NewStaffPage either empty, for a new user, or with the
 * tapped staff's Id in its query.
 */
using Elmefen.Models;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    /// <summary>
    /// Lists the staff; tapping one opens it for editing.
    /// </summary>
    public class StaffPageListViewModel : ViewModelBase
    {
        public ObservableCollection<Staff> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<Staff> ItemTapped { get; }

        public StaffPageListViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = "Users";
            Items = new ObservableCollection<Staff>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            AddItemCommand = new Command(async () => await NavigationService.NavigateAsync("NewStaffPage"));
            // The Id travels as query text, so the receiving page gets it as a string.
            ItemTapped = new Command<Staff>(async staff => await NavigationService.NavigateAsync($"NewStaffPage?Id={staff.Id}"));
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            await ExecuteLoadItemsCommand();
        }

        private async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;
            try
            {
                // Cleared first, so a reload does not list the staff twice.
                Items.Clear();
                foreach (var staff in await Bill.GetStaffAsync())
                    Items.Add(staff);
            }
            finally
            {
                // Reset in finally, so a failed load does not leave the page marked busy.
                IsBusy = false;
            }
        }
    }
}
