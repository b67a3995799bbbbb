// Stand-in for the Prism.Forms package, which no registry here serves: the members that the app calls,
// written from their callers. The container behind it comes from Prism.Unity.Forms.
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        protected INavigationService NavigationService { get; set; }

        /// <summary>
        /// Builds the container, lets the platform and the app register their types, then calls
        /// OnInitialized, all from this constructor.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            var container = CreateContainerExtension();
            PageUtilities.Container = container;
            container.Register<INavigationService, PageNavigationService>();
            container.Register<IPageDialogService, PageDialogService>();
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = new PageNavigationService();
            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
