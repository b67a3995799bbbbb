// Stand-in for the Prism.Forms package: navigation by URI and the page dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigatedAware
    {
        /// <summary>
        /// Only OnNavigatedTo is declared in this stub; Prism's INavigatedAware also has
        /// OnNavigatedFrom, which this navigation never calls.
        /// </summary>
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        /// <summary>Reads a query such as "Id=5&amp;name=x".</summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                this[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
        }

        public T GetValue<T>(string key)
        {
            return TryGetValue(key, out var value) && value != null ? (T)Convert.ChangeType(value, typeof(T)) : default(T);
        }
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);

        Task GoBackAsync(INavigationParameters parameters);

        Task GoBackToRootAsync();
    }

    /// <summary>The navigation service of one page (Page), or of the application when Page is null.</summary>
    public class PageNavigationService : INavigationService
    {
        public Page Page { get; set; }

        public Task NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        /// <summary>
        /// Each '/'-separated segment is a registered page name, with an optional query. A leading '/'
        /// replaces the main page and clears the modal pages; otherwise the first page is pushed onto
        /// the NavigationPage that holds this page, or modally where none does.
        /// </summary>
        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            var application = Application.Current;
            var created = new List<KeyValuePair<Page, NavigationParameters>>();
            Page root = null;
            Page previous = null;
            foreach (var segment in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = segment.Split(new[] { '?' }, 2);
                var page = PageUtilities.CreatePage(parts[0]);
                var segmentParameters = new NavigationParameters(parts.Length > 1 ? parts[1] : null);
                foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
                {
                    segmentParameters[parameter.Key] = parameter.Value;
                }
                if (previous is MasterDetailPage master)
                {
                    master.Detail = page;
                }
                else if (previous is NavigationPage navigation)
                {
                    await navigation.PushAsync(page);
                }
                else
                {
                    root = page;
                }
                previous = page;
                created.Add(new KeyValuePair<Page, NavigationParameters>(page, segmentParameters));
            }

            if (name.StartsWith("/") || Page == null)
            {
                while (application.MainPage != null && application.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await application.MainPage.Navigation.PopModalAsync();
                }
                application.MainPage = root;
            }
            else if (Page.Parent is NavigationPage holder)
            {
                await holder.PushAsync(root);
            }
            else
            {
                await application.MainPage.Navigation.PushModalAsync(root);
            }

            foreach (var pair in created)
            {
                PageUtilities.OnNavigatedTo(pair.Key, pair.Value);
            }
        }

        public async Task GoBackAsync(INavigationParameters parameters)
        {
            // Only a page held by a NavigationPage can go back in this stub, since any other
            // Parent fails this cast, unlike Prism, which also pops a modal page.
            var navigation = (NavigationPage)Page.Parent;
            await navigation.PopAsync();
            PageUtilities.OnNavigatedTo(navigation.CurrentPage, parameters);
        }

        public async Task GoBackToRootAsync()
        {
            var navigation = (NavigationPage)Page.Parent;
            await navigation.PopToRootAsync();
            PageUtilities.OnNavigatedTo(navigation.RootPage, new NavigationParameters());
        }
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>Shows the dialogs through the application's main page, which the platform shows above any page.</summary>
    public class PageDialogService : IPageDialogService
    {
        private static Page CurrentPage => Application.Current.MainPage;

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return CurrentPage.DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return CurrentPage.DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return CurrentPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }
    }
}

namespace Prism.Common
{
    using Prism.Navigation;

    /// <summary>The pages registered for navigation, and how a page gets its view model.</summary>
    public static class PageUtilities
    {
        internal static readonly Dictionary<string, Type> Views = new Dictionary<string, Type>();

        internal static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        internal static IContainerExtension Container { get; set; }

        internal static Page CreatePage(string name)
        {
            if (!Views.TryGetValue(name, out var viewType))
            {
                throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");
            }
            var page = (Page)Activator.CreateInstance(viewType);
            if (page.BindingContext == null)
            {
                AutowireViewModel(page);
            }
            return page;
        }

        /// <summary>
        /// Sets the page's registered view model, else Views.XPage's ViewModels.XPageViewModel, resolved
        /// with the page's own navigation service. A page with neither keeps its BindingContext.
        /// </summary>
        internal static void AutowireViewModel(Page page)
        {
            var viewType = page.GetType();
            if (!ViewModels.TryGetValue(viewType, out var viewModelType))
            {
                viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            }
            if (viewModelType != null)
            {
                page.BindingContext = Container.Resolve(viewModelType, new PageNavigationService { Page = page });
            }
        }

        /// <summary>
        /// Only the view model is told in this stub; Prism also calls OnNavigatedTo on the page
        /// itself when the page implements INavigatedAware.
        /// </summary>
        internal static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            (page?.BindingContext as INavigatedAware)?.OnNavigatedTo(parameters);
        }
    }
}
