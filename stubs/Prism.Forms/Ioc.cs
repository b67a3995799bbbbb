// Stand-in for the Prism.Forms package: container registry.
using System;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
    }

    public interface IContainerExtension : IContainerRegistry
    {
        /// <summary>Resolves the type, handing it the given INavigationService.</summary>
        object Resolve(Type type, INavigationService navigationService);
    }

    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom
        {
            return containerRegistry.Register(typeof(TFrom), typeof(TTo));
        }

        /// <summary>Registers the page under its type's name; its view model is found by convention.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry) where TView : Page
        {
            PageUtilities.Views[typeof(TView).Name] = typeof(TView);
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry) where TView : Page
        {
            containerRegistry.RegisterForNavigation<TView>();
            PageUtilities.ViewModels[typeof(TView)] = typeof(TViewModel);
        }
    }
}
