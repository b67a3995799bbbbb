// Stand-in for the phone: Xamarin.Forms' Android platform and the Android head (MainActivity), which
// cannot run here. Its start does what MainActivity does: sets up the platform and the stand-ins, then
// opens the app. Each page shown is platform-enabled and sent Appearing; each alert and action sheet is
// recorded and answered from Answers (with none queued, an alert is accepted and a sheet cancelled).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elmefen;
using Elmefen.Services;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Dialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public static class Host
    {
        public static BluetoothPrinter.BluetoothPrinter Printer { get; } = new BluetoothPrinter.BluetoothPrinter();

        /// <summary>The alerts and action sheets shown, in order; lock it to read.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>The answers to the next questions: a bool for an alert with two buttons, a string for an action sheet.</summary>
        public static ConcurrentQueue<object> Answers { get; } = new ConcurrentQueue<object>();

        static Host()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<IBlueToothService>(Printer);
            Printer.Folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            MessagingCenter.Subscribe<Page, AlertArguments>(Printer, Page.AlertSignalName, (page, alert) =>
            {
                Record(alert.Title, alert.Message);
                alert.SetResult(alert.Accept == null ? false : Next(true));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Printer, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Record(sheet.Title, string.Join(", ", new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons).Where(b => !string.IsNullOrEmpty(b))));
                sheet.SetResult(Next(sheet.Cancel));
            });
        }

        /// <summary>Opens the app as MainActivity does, with the folders it writes to in place.</summary>
        public static App Start()
        {
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            return new App(new Initializer());
        }

        private static void Record(string title, string message)
        {
            lock (Dialogs)
            {
                Dialogs.Add(new Dialog { Title = title, Message = message });
            }
        }

        private static T Next<T>(T otherwise)
        {
            return Answers.TryDequeue(out var answer) ? (T)answer : otherwise;
        }

        /// <summary>Shows the page as the platform does once it is on screen.</summary>
        private static void Show(Element element)
        {
            if (element is Page page)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        /// <summary>Shows the page and the pages it holds, which were added before it was attached.</summary>
        private static void ShowAll(Element element)
        {
            Show(element);
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                ShowAll(child);
            }
        }

        private class Initializer : IPlatformInitializer
        {
            /// <summary>Attaches the platform to the app before its first page is shown.</summary>
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                var application = Application.Current;
                application.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        ShowAll(application.MainPage);
                    }
                };
                application.ModalPushed += (sender, e) => ShowAll(e.Modal);
                application.DescendantAdded += (sender, e) => Show(e.Element);
            }
        }
    }
}
