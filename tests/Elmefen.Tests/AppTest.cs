/*
 * Base class for the app's tests. It starts the app on the Phone platform services, empties the
 * SQLite store before each test and drives the screens through their view models. Navigation,
 * dialogs and the SMS gateway can lag behind a command, so the helpers poll with WaitFor until the
 * expected page, view model or dialog shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Input;
using Elmefen.Models;
using Elmefen.Services;
using Elmefen.ViewModels;
using Phone;
using Prism.Commands;
using SmsApi;
using SQLite;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elmefen.Tests
{
    /// <summary>
    /// Starts the app on the stand-in for the phone with an empty store, the printers "Printer1" and
    /// "Printer2" paired, and the SMS settings pointing at the stand-in gateway.
    /// </summary>
    public abstract class AppTest
    {
        protected const string SuperadminPassword = "<default-password>";
        protected static readonly SmsGateway Gateway;
        protected static readonly string GatewayUrl;

        static AppTest()
        {
            // Both variables are set before anything reads LocalApplicationData, which .NET on
            // Linux takes from them, so the database file lands in this fresh temporary folder.
            var home = Directory.CreateTempSubdirectory("elmefen-tests").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            // Binding to port 0 lets the system pick a free port, which is released at once so the
            // gateway can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // These credentials are the ones each test stores as SMSAPIUsername and
            // SMSAPIPassword.
            Gateway = new SmsGateway(port, "mill", "secret");
            GatewayUrl = $"http://127.0.0.1:{port}/api/sendsms";
        }

        protected App App { get; }

        protected IDataStore<BillReceipt> Data => DependencyService.Get<IDataStore<BillReceipt>>();

        protected AppTest()
        {
            App = Host.Start();
            // Opens its own connection to the file DBData uses, to empty the tables that Reset
            // leaves alone.
            using (var db = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Elmefen.db3")))
            {
                Data.Reset();
                db.DeleteAll<BillPayment>();
                db.DeleteAll<BillReceipt>();
                db.DeleteAll<Staff>();
            }
            // Written after Reset, so the SMS settings survive it and point the app at the local
            // gateway.
            Data.UpdateSetting("SMSAPIUrl", GatewayUrl);
            Data.UpdateSetting("SMSAPIUsername", "mill");
            Data.UpdateSetting("SMSAPIPassword", "secret");
            // Host.Dialogs is cleared under the same lock that Dialogs reads it with.
            lock (Host.Dialogs) Host.Dialogs.Clear();
            Host.Answers.Clear();
            lock (Gateway.Outbox) Gateway.Outbox.Clear();
            Host.Printer.Paired.Clear();
            Host.Printer.Paired.AddRange(new[] { "Printer1", "Printer2" });
            Host.Printer.Folder = Directory.CreateTempSubdirectory("printer").FullName;
            Xamarin.Essentials.Share.LastRequest = null;
            GlobalData.Staff = null;
        }

        /// <summary>The page on top: the top modal page, else the main page, its Detail, its NavigationPage's current page.</summary>
        protected Page CurrentPage
        {
            get
            {
                var page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                if (page is MasterDetailPage master)
                    page = master.Detail;
                return page is NavigationPage navigation ? navigation.CurrentPage : page;
            }
        }

        protected static T WaitFor<T>(Func<T> find) where T : class
        {
            // 200 tries 50 ms apart give the 10 s limit. An exception from find counts as not
            // found yet, so a half-built page is simply tried again.
            for (var tries = 0; tries < 200; tries++)
            {
                try
                {
                    var found = find();
                    if (found != null)
                        return found;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("Not shown in 10 s.");
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // Maps true to a non-null value, so the class-typed overload can poll a condition.
            WaitFor(() => condition() ? "" : null);
        }

        protected T ViewModel<T>() where T : class
        {
            return WaitFor(() => CurrentPage.BindingContext as T);
        }

        protected static Dialog WaitForDialog(string title)
        {
            return WaitFor(() => Dialogs(title).FirstOrDefault());
        }

        protected static List<Dialog> Dialogs(string title)
        {
            lock (Host.Dialogs)
                return Host.Dialogs.Where(d => d.Title == title).ToList();
        }

        protected static List<Entry> Entries(Element element)
        {
            // Walks depth-first in logical-child order, so on the new-bill page the first three
            // entries are the party, payer and contact, as NewBill expects.
            return ((IElementController)element).LogicalChildren
                .SelectMany(child => (child is Entry entry ? new List<Entry> { entry } : new List<Entry>()).Concat(Entries(child))).ToList();
        }

        protected Staff AddStaff(Staff staff)
        {
            // Fills only the fields left unset, and returns the same object it was given.
            staff.Name = staff.Name ?? "Sam";
            staff.Username = staff.Username ?? "sam";
            staff.Password = staff.Password ?? "pw";
            Data.AddStaffAsync(staff);
            return staff;
        }

        protected void SignIn(string username, string password)
        {
            var login = ViewModel<LoginPageViewModel>();
            login.Username = username;
            login.Password = password;
            login.LoginCommand.Execute(null);
        }

        protected ItemsViewModel SignInAsSuperadmin()
        {
            SignIn("superadmin", SuperadminPassword);
            // Waits for the bill list, which a successful sign-in shows.
            return ViewModel<ItemsViewModel>();
        }

        /// <summary>Taps an entry of the side menu.</summary>
        protected void Menu(Func<PrismMasterDetailPageViewModel, DelegateCommand> entry)
        {
            ((ICommand)entry((PrismMasterDetailPageViewModel)App.MainPage.BindingContext)).Execute(null);
        }

        protected void Sign()
        {
            var pad = ViewModel<SignaturePadViewModel>();
            // Waits for the view to hand its pad to the view model before drawing on it.
            WaitFor(() => pad.SignaturePads);
            // Two points make the pad non-empty, so saving yields an image instead of the alert
            // asking for a signature.
            pad.SignaturePads.Points = new[] { new Point(1, 2), new Point(3, 4) };
            pad.SaveCommand.Execute(null);
        }

        /// <summary>Opens a new bill from the list, types the party, payer and contact, and adds the payments.</summary>
        protected NewItemViewModel NewBill(ItemsViewModel list, string party, params decimal[] amounts)
        {
            list.AddItemCommand.Execute(null);
            var bill = ViewModel<NewItemViewModel>();
            var entries = Entries(CurrentPage);
            entries[0].Text = party;
            entries[1].Text = "Payer";
            entries[2].Text = "03001234567";
            foreach (var amount in amounts)
            {
                bill.AddPaymentTypeCommand.Execute(null);
                // Each command adds a payment row, and the amount goes to the newest one.
                bill.Payments.Last().Amount = amount;
            }
            return bill;
        }

        /// <summary>Saves a new bill with its signature and waits until the list shows again.</summary>
        protected BillReceipt SaveNewBill(ItemsViewModel list, string party, params decimal[] amounts)
        {
            var bill = NewBill(list, party, amounts);
            // The steps follow the order in which the app shows its pages: the signature pad, then
            // the Success alert, then the list again.
            bill.SaveCommand.Execute(null);
            Sign();
            WaitForDialog("Success");
            WaitFor(() => CurrentPage.BindingContext == list);
            // Read back from the store to get the bill number and payments as saved.
            return Data.GetItem(bill.Receipt.Id.ToString());
        }
    }
}
