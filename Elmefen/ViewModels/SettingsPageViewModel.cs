/*
 * Backs the settings page, where every setting is a string property whose name is its key in the
 * store. The constructor loads each key into one dictionary, taking the stored value or else the
 * default, and the properties read and write that dictionary. Nothing reaches the store until Save
 * writes every entry back. The printer commands use the Bluetooth service, which is resolved on
 * each use.
 */
using Elmefen.Services;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Elmefen.ViewModels
{
    /// <summary>
    /// Shows, saves and resets the app settings; finds the paired printers and prints a test.
    /// </summary>
    public class SettingsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each setting with the default that the code reading it falls back on.
        /// </summary>
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "Printer", "" }, { "CharactersPerLine", "48" }, { "Prefix", "" }, { "Copies", "" }, { "PrintTitle", "" },
            { "Phone", "" }, { "AddressLine1", "" }, { "AddressLine2", "" }, { "FooterLine1", "" }, { "FooterLine2", "" },
            { "FeedBottom", "2" }, { "ActivationKey", "" }, { "SMSAPIUrl", "http://api.m4sms.com/api/sendsms" },
            { "SMSAPIUsername", "YOUR_SMS_API_USERNAME" }, { "SMSAPIPassword", "YOUR_SMS_API_PASSWORD" },
            { "SMSMask", "Elmefen F-M" }, { "DefaultAdminRecipient", "920000000001,920000000002" }, { "SMSBulk", "No" },
            { "SMSBody", "Elmefen Flour Mills" + Environment.NewLine + "Invoice @sno" + Environment.NewLine + "Your payment @amount has been received by @staff on @date." + Environment.NewLine + "Thank you" }
        };

        private readonly IPageDialogService pageDialogService;
        /// <summary>
        /// Holds the current value of every setting by property name. Load fills in every key of
        /// Defaults, so a property whose name is not a Defaults key makes Get throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private IList<string> _deviceList;

        public Command FindCommand { get; }
        public Command TestCommand { get; }
        public Command SaveCommand { get; }
        public Command ResetCommand { get; }

        public IList<string> DeviceList { get => _deviceList; set => SetProperty(ref _deviceList, value); }
        /// <summary>
        /// CallerMemberName passes the property name, here Printer, as the settings key, so
        /// renaming a property changes which setting it shows.
        /// </summary>
        public string Printer { get => Get(); set => Set(value); }
        public string CharactersPerLine { get => Get(); set => Set(value); }
        public string Prefix { get => Get(); set => Set(value); }
        public string Copies { get => Get(); set => Set(value); }
        public string PrintTitle { get => Get(); set => Set(value); }
        public string Phone { get => Get(); set => Set(value); }
        public string AddressLine1 { get => Get(); set => Set(value); }
        public string AddressLine2 { get => Get(); set => Set(value); }
        public string FooterLine1 { get => Get(); set => Set(value); }
        public string FooterLine2 { get => Get(); set => Set(value); }
        public string FeedBottom { get => Get(); set => Set(value); }
        public string ActivationKey { get => Get(); set => Set(value); }
        public string SMSAPIUrl { get => Get(); set => Set(value); }
        public string SMSAPIUsername { get => Get(); set => Set(value); }
        public string SMSAPIPassword { get => Get(); set => Set(value); }
        public string SMSMask { get => Get(); set => Set(value); }
        public string DefaultAdminRecipient { get => Get(); set => Set(value); }
        public string SMSBulk { get => Get(); set => Set(value); }
        public string SMSBody { get => Get(); set => Set(value); }

        public IBlueToothService Printers => DependencyService.Get<IBlueToothService>();

        public SettingsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            this.pageDialogService = pageDialogService;
            Title = "Settings";
            // DeviceList changes only when this command runs; nothing fills it at load.
            FindCommand = new Command(() => DeviceList = Printers.GetDeviceList());
            TestCommand = new Command(OnTest);
            SaveCommand = new Command(OnSave);
            ResetCommand = new Command(OnReset);
            // Runs before the page binds, so every property already has a value when it is first
            // read.
            Load();
        }

        private string Get([CallerMemberName] string key = null)
        {
            return values[key];
        }

        private void Set(string value, [CallerMemberName] string key = null)
        {
            values[key] = value;
            // Raises PropertyChanged even when the value is unchanged, unlike SetProperty.
            RaisePropertyChanged(key);
        }

        private void Load()
        {
            foreach (var setting in Defaults)
            {
                // A key with no stored row takes its default: CharactersPerLine shows 48 until
                // another value is saved.
                Set(Bill.GetAppSetting(setting.Key, setting.Value), setting.Key);
            }
        }

        async void OnTest()
        {
            try
            {
                // Any exception from the print is shown as an alert instead of escaping this async
                // void method.
                await Printers.Print(Printer, "Test print" + "\n" + Printer + "\n\n");
            }
            catch (Exception e)
            {
                await pageDialogService.DisplayAlertAsync("Error", e.Message, "Ok");
            }
        }

        async void OnSave()
        {
            // Every key is written, defaults included, so after a save each setting has its own
            // row.
            foreach (var key in values.Keys.ToList())
            {
                Bill.UpdateSetting(key, values[key]);
            }
            await pageDialogService.DisplayAlertAsync("Success", "Settings saved", "Ok");
        }

        void OnReset()
        {
            Bill.Reset();
            // Reset deletes the stored settings and Load then shows the defaults. These are not
            // stored until Save, so code that reads settings meanwhile falls back on its own
            // defaults.
            Load();
        }
    }
}
