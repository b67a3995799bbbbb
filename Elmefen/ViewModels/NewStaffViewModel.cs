/*
 * Creates and edits staff accounts, sharing the Staff object and the base Id between navigation
 * visits. OnNavigatedTo with an Id loads the record through Bill.GetStaff. SaveCommand and
 * PrintCommand both run SaveStaff, which checks the required fields and then either opens
 * SignaturePad or, for an edit without a new signature, updates at once. Coming back from
 * SignaturePad re-enters OnNavigatedTo with "flag", and AddItem then stores Staff and returns to
 * the root page.
 */
using Elmefen.Models;
using Elmefen.Services;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using SignaturePad.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    /// <summary>
    /// Creates or edits a staff account. Saving passes through the SignaturePad page to capture a
    /// signature, which returns with "flag" and "img".
    /// </summary>
    public class NewStaffViewModel : ViewModelBase
    {
        private readonly IPageDialogService pageDialogService;
        private readonly IDeviceService deviceService;
        private Staff _staff;

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command PrintCommand { get; set; }
       
        /// <summary>
        /// AddItem reads this same object after SignaturePad returns, so the fields typed before
        /// navigating are the ones that get saved.
        /// </summary>
        public Staff Staff { get => _staff; set => SetProperty(ref _staff, value); }


       



        public NewStaffViewModel(INavigationService navigationService, IPageDialogService pageDialogService
            , IDeviceService deviceService)
            : base(navigationService)
        {
            this.pageDialogService = pageDialogService;
            this.deviceService = deviceService;
            SaveCommand = new Command(OnSaveCommandExecuted, ValidateSave);
            CancelCommand = new Command(OnCancel);
            PrintCommand = new Command(OnPrintCommandExecuted);
            Staff = new Staff(); 
            // Re-evaluates SaveCommand's enabled state on every property change, but ValidateSave
            // always returns true, so the command stays enabled.
            this.PropertyChanged +=
                (_, __) => SaveCommand.ChangeCanExecute();


        }

      

        private bool ValidateSave()
        {
            return true;
        }

        async void OnPrintCommandExecuted(object obj)
        {
            await SaveStaff(true);
        }

        async void OnCancel()
        {
            // Leaves without storing anything, so any changes to Staff are not saved.
            await NavigationService.GoBackToRootAsync();
        }



        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                // Only one key is handled per visit, and "Id" is checked first, so a parameter set
                // that holds both "Id" and "flag" only loads the record.
                if(parameters.Count > 0)
                 if (parameters.ContainsKey("Id"))
                 {
                        Id = parameters.GetValue<int>("Id");
                        // Sets the base Id as well, and SaveStaff later reads it to choose the
                        // edit path.
                        Staff = Bill.GetStaff(Id.ToString());               
                 }
                 else if(parameters.ContainsKey("flag"))
                 {
                        // This is the return from SignaturePad. The "print" value is passed along
                        // but AddItem ignores it.
                        AddItem(parameters.GetValue<bool>("print"), parameters.GetValue<string>("img"));
                 }

            }

        }

        async void OnSaveCommandExecuted()
        {
            await SaveStaff(false);
        }

        async Task SaveStaff(bool print)
        {

            try
            {

                // The checks run in the order Name, Username, Password. The first one that is
                // null, empty or whitespace shows its alert and stops the save.
                if (string.IsNullOrWhiteSpace(Staff.Name))
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "Name is required", "Ok");
                    return;
                }
                else if (string.IsNullOrWhiteSpace(Staff.Username))
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "Username is required", "Ok");
                    return;
                }
                else if (string.IsNullOrWhiteSpace(Staff.Password))
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "Password is required", "Ok");
                    return;
                }
                // Uses the Id from navigation, not Staff.Id, to decide whether this is an edit.
                if (Id > 0)
                {
                    // When editing, the signature step is optional. Answering No saves directly
                    // and keeps the existing Signature.
                    if (await pageDialogService.DisplayAlertAsync("Alert", "Do you want to update signature?", "Yes","No"))
                    {


                        // The signature page is always opened with print set to false on this
                        // path, whichever command started the save.
                        NavigationParameters np = new NavigationParameters();
                        np.Add("print", false);
                        await NavigationService.NavigateAsync("SignaturePad", np);
                    }
                    else
                    {
                        // Skips SignaturePad, so AddItem does not run and the stored Signature is
                        // kept as it was.
                        await Bill.UpdateStaff(Staff);
                        await pageDialogService.DisplayAlertAsync("Success", "User updated successully", "Ok");
                        await NavigationService.GoBackToRootAsync();
                    }
                }
                else
                {
                    // A new account always goes through signature capture before it is stored.
                    NavigationParameters np = new NavigationParameters();
                    np.Add("print", false);
                    await NavigationService.NavigateAsync("SignaturePad", np);
                }
            }
            catch (Exception e)
            {
                // Shows any exception from the dialogs, navigation or update as an alert, so it is
                // not raised out of the async void command handlers.
                await pageDialogService.DisplayAlertAsync("Alert", e.Message, "Ok");
            }
        }

        public async void AddItem(bool print, string img)
        {



            // Always overwrites the signature with the captured image, so a new signature replaces
            // the old one even when updating.
            Staff.Signature = img;
            // Staff.Id decides between insert and update: zero means the record has not been
            // stored yet.
            if (Staff.Id == 0)
            {
               await Bill.AddStaffAsync(Staff);
                
                await pageDialogService.DisplayAlertAsync("Success", "User added successully", "Ok");

            }
            else
            {
                
                await Bill.UpdateStaff(Staff);
                await pageDialogService.DisplayAlertAsync("Success", "User updated successully", "Ok");
            }

            // Both the insert and the update branch end here and return to the root page.
            await NavigationService.GoBackToRootAsync();

        }


    }
}
