/*
 * Edits one bill receipt and its payment lines, then stores it after a signature step. Opened with
 * an Id, it loads that receipt and copies its payments into Payments; otherwise it works on a new,
 * empty receipt. Save and print check the input, copy Payments into Receipt.Payments and navigate
 * to SignaturePad with a print flag. When the page is later navigated to with a "flag" key,
 * AddItem stores the bill in one of three ways: adds a new bill, replaces a revised bill with a
 * new one, or updates it in place. It then prints, sends an SMS as its branch requires and returns
 * to the root. Panel visibility follows Receipt.Id and the permission flags in GlobalData.Staff.
 */
using Elmefen.Models;
using Elmefen.Services;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    public class NewItemViewModel : ViewModelBase
    {
        private readonly IPageDialogService pageDialogService;
        private readonly IDeviceService deviceService;
        private BillReceipt _receipt;

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command AddPaymentTypeCommand { get; }
        public Command DeletePaymentCommand { get; }
        public Command DeleteCommand { get; }
        public Command PrintCommand { get; set; }
        public Command RePrintCommand { get; set; }
        public BillReceipt Receipt { get => _receipt; set => SetProperty(ref _receipt, value); }
        public List<string> PaymentTypes { get; set; }
        public ObservableCollection<BillPayment> Payments { get; set; }
        /// <summary>
        /// Holds payments removed from the list that had Id &gt; 0; only the in-place update path
        /// in AddItem passes them to UpdateItemAsync.
        /// </summary>
        public List<BillPayment> DeletedItems { get; set; }
        /// <summary>
        /// Save is offered for an existing receipt only when the staff has AllowEdit.
        /// </summary>
        public bool ShowSavePanel
        {
            get
            {
                if (Receipt!=null && Receipt.Id > 0 && GlobalData.Staff.AllowEdit)
                {
                    return true;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// This is the exact opposite of ShowSavePanel whenever Receipt.Id is zero or more: the
        /// combined save-and-print option shows whenever plain save is hidden.
        /// </summary>
        public bool ShowSavePrint
        {
            get
            {
                if(Receipt==null || Receipt.Id == 0 || !GlobalData.Staff.AllowEdit)
                {
                    return true;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// Reprint is offered for any receipt with Id &gt; 0, whatever the staff's permissions.
        /// </summary>
        public bool ShowPrintPanel
        {
            get
            {
                if (Receipt != null && Receipt.Id > 0)
                {
                    return true;
                }
                else
                    return false;
            }
        }


        public bool ShowDeletePanel
        {
            get {
                if (Receipt != null && Receipt.Id > 0 && GlobalData.Staff.AllowDelete)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Computed on every read; for example, lines of 500 and 250 give 750.
        /// </summary>
        public decimal Total
        {
            get => Payments.Sum(x => x.Amount);
        }



        public NewItemViewModel(INavigationService navigationService, IPageDialogService pageDialogService
            , IDeviceService deviceService)
            : base(navigationService)
        {
            this.pageDialogService = pageDialogService;
            this.deviceService = deviceService;
            DeletedItems = new List<BillPayment>();
            // ValidateSave returns true, so the command is always enabled. The PropertyChanged
            // handler below re-queries it after any property change.
            SaveCommand = new Command(OnSaveCommandExecuted, ValidateSave);
            CancelCommand = new Command(OnCancel);
            AddPaymentTypeCommand = new Command(OnPaymentTypeAdded);
            DeletePaymentCommand = new Command(OnPaymentTypeDeleted);
            DeleteCommand = new Command(OnDeleted);
            PrintCommand = new Command(OnPrintCommandExecuted);
            RePrintCommand = new Command(OnRePrintCommandExecuted);
            // Receipt and Payments start empty, so the page acts on a new bill unless
            // OnNavigatedTo loads one by Id.
            Receipt = new BillReceipt();
            // These are the choices offered for each payment line; new lines default to "Cash".
            PaymentTypes = new List<string> { "Cash", "Cheque", "Card","D.D","Price Bond","Pay Order" };
            Payments = new ObservableCollection<BillPayment>();
            this.PropertyChanged +=
                (_, __) => SaveCommand.ChangeCanExecute();


        }

        private async void OnRePrintCommandExecuted(object obj)
        {
            try
            {
                // The loader goes up before the copy is chosen and comes down at the end, even
                // after a print error, because the catch does not rethrow.
                deviceService.ShowHideLoader(true, "Please wait print receipt...");
                string action = await pageDialogService.DisplayActionSheetAsync("Print","Cancel", "", "Mill Copy", "Customer Copy");
                
                // The text of the chosen button selects the copy; Cancel or any other result
                // prints nothing.
                if (!string.IsNullOrEmpty(action) && action.Equals("Mill Copy"))
                {

                    await deviceService.PrintReceipt(Receipt, "DUPLICATE OFFICE COPY",true);
                }
                else if (!string.IsNullOrEmpty(action) && action.Equals("Customer Copy"))
                {

                    await deviceService.PrintReceipt(Receipt, "DUPLICATE CUSTOMER COPY",true);
                }


            }
            catch (Exception e)
            {
                await pageDialogService.DisplayAlertAsync("Error occurred while priting office copy", e.Message, "Ok");
            }

            deviceService.ShowHideLoader(false, null);
        }

        async void OnDeleted(object obj)
        {
            if(GlobalData.Staff.AllowDelete)
            {
                // The bill is deleted only after a Yes answer, and the page then returns to the
                // root. Staff without AllowDelete get no message.
                if(await pageDialogService.DisplayAlertAsync("Alert","Are you sure to delete bill?","Yes","No"))
                {
                    await Bill.DeleteItemAsync(Receipt.Id.ToString());
                    await NavigationService.GoBackToRootAsync();
                }
            }
        }

        private void OnPaymentTypeDeleted(object obj)
        {
            if (obj is BillPayment item)
            {
                // Lines not yet stored simply leave the list; only those with Id > 0 are kept to
                // be deleted on update.
                if (item.Id > 0)
                    DeletedItems.Add(item);
                Payments.Remove(item);
            }
        }

        private void OnPaymentTypeAdded(object obj)
        {
            // A new line starts at amount 0, so SaveBill refuses to continue until an amount is
            // entered.
            Payments.Add(new BillPayment
            {
                Amount = 0,
                PaymentType = "Cash",
                Ref = ""
            });
        }

        private bool ValidateSave()
        {
            return true;
        }

        async void OnPrintCommandExecuted(object obj)
        {
            await SaveBill(true);
        }

        async void OnCancel()
        {
            await NavigationService.GoBackToRootAsync();
        }



        /// <summary>
        /// A parameter set with "Id" loads that receipt. One with "flag" and no "Id" stores the
        /// current receipt through AddItem. Anything else changes nothing.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if(parameters.Count > 0)
                 if (parameters.ContainsKey("Id"))
                 {
                        Id = parameters.GetValue<int>("Id");
                        Receipt = Bill.GetItem(Id.ToString());
                        // Payments is refilled in place, and the four panel properties are raised
                        // by hand because they are computed from Receipt and are not notified when
                        // it changes.
                        Payments.Clear();
                        foreach (var item in Receipt.Payments)
                            Payments.Add(item);
                        RaisePropertyChanged("ShowDeletePanel");
                        RaisePropertyChanged("ShowSavePanel");
                        RaisePropertyChanged("ShowPrintPanel");
                        RaisePropertyChanged("ShowSavePrint");
                 }
                 else if(parameters.ContainsKey("flag"))
                 {
                        // Only the presence of "flag" matters. The print choice and the signature
                        // image come from the "print" and "img" keys.
                        AddItem(parameters.GetValue<bool>("print"), parameters.GetValue<string>("img"));
                 }

            }

        }

        async void OnSaveCommandExecuted()
        {
            await SaveBill(false);
        }

        /// <summary>
        /// Checks run in order and the first failure shows its alert and stops. A missing party
        /// name comes first, then no payment lines, then any zero amount. For example, lines of 100
        /// and 0 stop at "One of payment amount is empty."
        /// </summary>
        async Task SaveBill(bool print)
        {

            try
            {
                
                if (string.IsNullOrWhiteSpace(Receipt.Party))
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "Party name is required", "Ok");
                    return;
                }
                if (Payments.Count == 0)
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "Please add atleast one payment detail.", "Ok");
                    return;
                }
                else if (Payments.Any(d => d.Amount == 0))
                {
                    await pageDialogService.DisplayAlertAsync("Alert", "One of payment amount is empty.", "Ok");
                    return;
                }
                // Without AllowEdit, an existing receipt can go on only as a revision: Yes marks
                // it IsRevised, and No stops here.
                if(Receipt.Id>0 && !GlobalData.Staff.AllowEdit)
                {
                    if(await pageDialogService.DisplayAlertAsync("Alert", " You are not authorized to edit bill. Press ok to continue and generate new bill.", "Yes","No"))
                    {
                        // Both paths copy the edited lines into Receipt.Payments before leaving,
                        // so AddItem works on what the user sees.
                        Receipt.Payments = Payments.ToList();
                        Receipt.IsRevised = true;
                        NavigationParameters np = new NavigationParameters();
                        np.Add("print", print);
                        await NavigationService.NavigateAsync("SignaturePad", np);
                    }
                }
                else
                {
                    Receipt.Payments = Payments.ToList();
                    NavigationParameters np = new NavigationParameters();
                    np.Add("print", print);
                    await NavigationService.NavigateAsync("SignaturePad", np);
                }
            }
            catch (Exception e)
            {
                await pageDialogService.DisplayAlertAsync("Alert", e.Message, "Ok");
            }
        }

        public async void AddItem(bool print, string img)
        {
           


            // Receipt.Id of 0 means add. The signature image, the staff signature, the creation
            // time and the creator are set, the bill is stored, and it is printed if asked. An SMS
            // is always sent, and any result other than "sent" is shown as the alert text.
            if (Receipt.Id==0)
            {
                Receipt.Signature = img;
                Receipt.StaffSignature = GlobalData.Staff.Signature;
                Receipt.CreatedOn = DateTime.Now;
                Receipt.CreatedBy = GlobalData.Staff.Name;
                await Bill.AddItemAsync(Receipt);
                if (print)
                {
                    await Print();
                }
                deviceService.ShowHideLoader(true, "Please wait sending sms...");
                var sms = await deviceService.SendSMS(Receipt);
                if (!sms.Equals("sent"))
                {
                    await pageDialogService.DisplayAlertAsync("SMS Alert", sms, "Ok");
                }
                deviceService.ShowHideLoader(false, "");
                await pageDialogService.DisplayAlertAsync("Success", "Bill added successully", "Ok");

            }
            else
            {

                // A revised receipt whose NewBillNumber is still empty is stored as a new bill,
                // and the old one is then marked as replaced. A revised receipt that already has a
                // NewBillNumber falls through to the in-place update.
                if (Receipt.IsRevised && string.IsNullOrEmpty(Receipt.NewBillNumber))
                {
                    Receipt.Signature = img;
                    Receipt.StaffSignature = GlobalData.Staff.Signature;

                    Receipt.CreatedOn = DateTime.Now;
                    // The new bill's CreatedOn and UpdatedOn share one timestamp, which is also
                    // written to the old bill's UpdatedOn.
                    Receipt.UpdatedOn = Receipt.CreatedOn;
                    Receipt.CreatedBy = GlobalData.Staff.Name;
                    int oldBillId = Receipt.Id;
                    // Receipt.Id and every payment's Id and BillReceiptId are set to 0 before
                    // AddItemAsync, so the add is made with no Id carried over from the old rows.
                    Receipt.Id = 0;
                    Receipt.UpdatedBy = null;
                    Receipt.IsRevised = false;
                    Receipt.Payments.ForEach(d =>
                    {
                        d.Id = 0;
                        d.BillReceiptId = 0;
                    });
                    await Bill.AddItemAsync(Receipt);
                    // The old bill is reloaded by its saved Id. Its NewBillNumber is read from
                    // Receipt after AddItemAsync, so it takes whatever BillNumber the new receipt
                    // holds at that point.
                    BillReceipt receipt = Bill.GetItem(oldBillId.ToString());
                    receipt.UpdatedOn = Receipt.CreatedOn;
                    receipt.UpdatedBy = GlobalData.Staff.Name;
                    receipt.IsRevised = true;
                    receipt.NewBillNumber = Receipt.BillNumber;
                    await Bill.UpdateItemAsync(receipt);
                    if (print)
                    {
                        await Print();
                    }
                    deviceService.ShowHideLoader(true, "Please wait sending sms...");
                    var sms = await deviceService.SendSMS(Receipt);
                    if (!sms.Equals("sent"))
                    {
                        await pageDialogService.DisplayAlertAsync("SMS Alert", sms, "Ok");
                    }
                    deviceService.ShowHideLoader(false, "");
                }
                else
                {
                    // In-place update passes DeletedItems along. In this branch the SMS is sent
                    // only when printing, unlike the two other branches.
                    Receipt.UpdatedBy = GlobalData.Staff.Name;
                    Receipt.UpdatedOn = DateTime.Now;
                    await Bill.UpdateItemAsync(Receipt, DeletedItems);
                    if (print)
                    {
                        await Print();
                        deviceService.ShowHideLoader(true, "Please wait sending sms...");
                        var sms = await deviceService.SendSMS(Receipt);
                        if (!sms.Equals("sent"))
                        {
                            await pageDialogService.DisplayAlertAsync("SMS Alert", sms, "Ok");
                        }
                        deviceService.ShowHideLoader(false, "");
                    }
                }
                // This message follows both the revision and the in-place update.
                await pageDialogService.DisplayAlertAsync("Success", "Bill updated successully", "Ok");

            }
         
            // Every path through AddItem ends back at the root page.
            await NavigationService.GoBackToRootAsync();
            
        }

        /// <summary>
        /// The customer copy prints first. The user is then asked to cut the paper before the
        /// office copy prints. Each print has its own catch, so a failed customer copy still leads
        /// on to the office copy.
        /// </summary>
        async Task Print()
        {
            try
            {
                deviceService.ShowHideLoader(true, "Please wait printing customer copy...");
                await deviceService.PrintReceipt(Receipt, "CUSTOMER COPY", true);
            }
            catch (Exception e)
            {
                await pageDialogService.DisplayAlertAsync("Error occurred while priting customer copy", e.Message, "Ok");
            }
            deviceService.ShowHideLoader(true, "Please wait printing shop copy...");
            await pageDialogService.DisplayAlertAsync("Printer", "Please cut paper and press ok to print office copy", "Ok");
            try
            {

                await deviceService.PrintReceipt(Receipt, "OFFICE COPY", true);
            }
            catch (Exception e)
            {
                await pageDialogService.DisplayAlertAsync("Error occurred while priting office copy",e.Message, "Ok");
            }
            deviceService.ShowHideLoader(false, "");
        }
    }
}
