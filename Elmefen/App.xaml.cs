/*
 * Starts the Prism Xamarin.Forms app. The constructor registers DBData with Xamarin's
 * DependencyService, RegisterTypes maps pages for navigation and binds IDeviceService in Prism's
 * container, and OnInitialized loads XAML, then opens the login screen. Prism runs RegisterTypes
 * before OnInitialized, so the navigation target is already registered.
 */
using System;
using Elmefen.Services;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Elmefen.Models;
using Elmefen.ViewModels;
using Elmefen.Views;

namespace Elmefen
{
    public partial class App : Prism.Unity.PrismApplication
    {

		// Holds the current logged in member
		public Staff CurrentLoggedInStaff;
	public App(IPlatformInitializer initializer) : base(initializer)
        {
            // DBData goes into DependencyService rather than Prism's container, so it is fetched
            // with DependencyService.Get, not injected.
            DependencyService.Register<DBData>();
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();

            // The string must match a registered navigation name, which defaults to the page's
            // type name.
            await NavigationService.NavigateAsync("LoginPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<PrismMasterDetailPage>();
            containerRegistry.RegisterForNavigation<ItemsPage, ItemsViewModel>();
            containerRegistry.RegisterForNavigation<NewItemPage, NewItemViewModel>();
            containerRegistry.RegisterForNavigation<NewStaffPage, NewStaffViewModel>();
            containerRegistry.RegisterForNavigation<StaffPageList>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<Views.SignaturePad>();
            // Register is transient: each resolve creates a new DeviceService.
            containerRegistry.Register<IDeviceService, DeviceService>();
        }


    }
}
