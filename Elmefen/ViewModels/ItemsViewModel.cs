/*
 * Lists bill receipts for a date range and search term, and lets the user filter, open, add and
 * export them. ExecuteLoadItemsCommand is the one loading path. Navigation to the page, the search
 * command, the load command and the export all refill Items through it, each time from FromDate,
 * ToDate and Term. Selecting or tapping a receipt opens NewItemPage with its Id in the query,
 * subject to the revised-bill rule and the permission flags in GlobalData.Staff. Export writes the
 * freshly loaded receipts to a CSV file and passes it to the platform share sheet.
 */
using Elmefen.Models;
using Elmefen.Services;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    public class ItemsViewModel : ViewModelBase, INavigatedAware
    {
        private BillReceipt _selectedItem;
        /// <summary>
        /// Only OnFilter changes this value, by flipping it.
        /// </summary>
        private bool _showFilter;
        private readonly IPageDialogService pageDialogService;

        public ObservableCollection<BillReceipt> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<BillReceipt> ItemTapped { get; }

        public Command ShowFilterCommand { get; set; }
        public Command SearchCommand { get; set; }
        public Command ExportCommand { get; set; }
        public bool ShowFilter
        {
            get => _showFilter;
            set => SetProperty(ref _showFilter, value);
        }
        /// <summary>
        /// These raise no PropertyChanged and trigger no reload when set; the next search, load or
        /// export reads whatever they hold at that moment.
        /// </summary>
        public string Term { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        public ItemsViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            this.pageDialogService = pageDialogService;
            Title = "Payments";
            Items = new ObservableCollection<BillReceipt>();
            // Both dates start as today, so the load on first navigation asks for a single-day
            // range.
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            LoadItemsCommand = new Command(LoadItems);
            AddItemCommand = new Command(OnAddItem);
            ItemTapped = new Command<BillReceipt>(OnItemSelected);
            ShowFilterCommand = new Command(OnFilter);
            SearchCommand = new Command(OnSearchCommand);
            ExportCommand = new Command(OnExportCommand);
        }

        private async void OnExportCommand(object obj)
        {
            // Reloading first makes the file match the current Term and date range rather than
            // whatever list was shown before.
            await ExecuteLoadItemsCommand();
            if (Items.Count == 0)
            {
                await pageDialogService.DisplayAlertAsync("Alert", "No data available to export", "Ok");
            }
            else
            {
                // The file name is fixed, and File.CreateText overwrites an existing file, so each
                // export replaces the previous export.csv.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "export.csv");
                // Rows go out by BillDate ascending; OrderBy is stable, so receipts with the same
                // date keep their order from Items.
                var data = Items.OrderBy(d => d.BillDate).ToList();
                using (var file = File.CreateText(path))
                {
                    // One row is written per payment, so a receipt with three payments gives three
                    // rows that repeat the receipt columns, and a receipt with no payments writes
                    // no row at all. A text value that holds a comma, a quote or a line break is
                    // quoted, so it stays in its column.
                    file.WriteLine("Id,SNo Number,New SNO,Date,Bill Number,Gate Pass Number,Party Name,Contact Number,Refference,Payer Name,Payment Type,Amount,Payment Ref,Created By,Created On,Updated By");
                    foreach (var d in data)
                    {
                        // The payments are read through a separate Bill.GetItem lookup for each
                        // receipt, not from the listed item.
                        foreach (var p in Bill.GetItem(d.Id.ToString()).Payments)
                        {
                            // Texts pass through Csv, and blank optional numbers become empty
                            // strings. Csv returns null unchanged, and concatenating null adds
                            // nothing, so a null text gives an empty field.
                            file.WriteLine(d.Id.ToString() + "," + Csv(d.BillNumber) + "," + Csv(string.IsNullOrEmpty(d.NewBillNumber) ? "" : d.NewBillNumber) + "," + d.BillDate.ToString("dd/MM/yyyy") + "," + Csv(string.IsNullOrEmpty(d.BillNumberCustom) ? "" : d.BillNumberCustom) + "," + Csv(string.IsNullOrEmpty(d.GatePassNumber) ? "" : d.GatePassNumber) + "," + Csv(d.Party) + "," + Csv(d.ContactNumber) + "," + Csv(d.Ref) + "," + Csv(d.PayerName) + "," + p.PaymentType + "," + p.Amount.ToString() + "," + Csv(p.Ref) + "," + Csv(d.CreatedBy) + "," + d.CreatedOn.ToString("dd/MM/yyyy HH:mm") + "," + Csv(string.IsNullOrEmpty(d.UpdatedBy) ? "" : d.UpdatedBy));
                        }
                    }
                }
                // Sharing starts only after the using block has closed the file, so the shared
                // file is complete.
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = Title,
                    File = new ShareFile(path)
                });
            }
        }
        /// <summary>
        /// Quotes a CSV value that holds a comma, a quote or a line break, doubling its quotes.
        /// </summary>
        private static string Csv(string value)
        {
            // For example, the value a"b,c becomes "a""b,c". A null value or one without these
            // characters comes back unchanged.
            if (value == null || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The list reloads on every navigation to this page, so returning from NewItemPage shows
        /// added or changed bills.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            await ExecuteLoadItemsCommand();
        }

        private async void OnSearchCommand(object obj)
        {
            await ExecuteLoadItemsCommand();
        }

        private void OnFilter(object obj)
        {
            ShowFilter = !ShowFilter;
        }

        /// <summary>
        /// An exception from the query is shown to the user and leaves Items empty or partly filled.
        /// The finally block always clears IsBusy.
        /// </summary>
        private async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                Items.Clear();
                // Results are added to the existing collection instead of replacing it, so
                // anything bound to Items keeps the same instance and gets one Add notification
                // per receipt.
                foreach (var item in await Bill.GetItemsAsync(FromDate, ToDate, Term))
                    Items.Add(item);
                RaisePropertyChanged(nameof(Items));
            }
            catch (Exception e)
            {
                await pageDialogService.DisplayAlertAsync("Alert", e.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void OnAppearing()
        {
            IsBusy = true;
            // Clearing the selection lets the same receipt be picked again later; the null passes
            // through OnItemSelected, which returns at once.
            SelectedItem = null;
        }

        public BillReceipt SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // This runs on every set, even when SetProperty finds the value unchanged.
                OnItemSelected(value);
            }
        }
        private async void OnAddItem(object obj)
        {
            // Staff without AllowAdd get no message; the command just does nothing.
            if(GlobalData.Staff.AllowAdd)
            await NavigationService.NavigateAsync("NewItemPage");
        }

        async void OnItemSelected(BillReceipt item)
        {
            if (item == null)
                return;
            // Only revised bills need AllowEdit. Any other receipt opens for every user, with its
            // Id passed under the "Id" key that NewItemViewModel reads.
            if (item.IsRevised && !GlobalData.Staff.AllowEdit)
            {
                await pageDialogService.DisplayAlertAsync("Alert", "You are not authorized to edit revised bill.", "Ok");
            }
            else
                await NavigationService.NavigateAsync($"NewItemPage?Id={item.Id}");
        }

        async void LoadItems()
        {
            await ExecuteLoadItemsCommand();
        }


    }
}
