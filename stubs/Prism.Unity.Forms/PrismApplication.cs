// Stand-in for the Prism.Unity.Forms package, which no registry here serves: a PrismApplication whose
// container is the Unity package's UnityContainer.
using System;
using Prism.Ioc;
using Prism.Navigation;
using Unity;
using Unity.Resolution;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension()
        {
            return new UnityContainerExtension();
        }
    }

    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer container = new UnityContainer();

        public IContainerRegistry Register(Type from, Type to)
        {
            container.RegisterType(from, to);
            return this;
        }

        public object Resolve(Type type, INavigationService navigationService)
        {
            // Only the INavigationService dependency is overridden here, unlike Prism's extension,
            // which takes any list of type and instance overrides.
            return container.Resolve(type, new DependencyOverride(typeof(INavigationService), navigationService));
        }
    }
}
