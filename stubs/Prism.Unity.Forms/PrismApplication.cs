// Stand-in for Prism.Unity.Forms: the PrismApplication the app derives from (App.xaml's root), with
// the container work done by the Unity package.
using System;
using Prism.Ioc;
using Prism.Navigation;
using Unity;
using Unity.Resolution;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication()
            : this(null)
        {
        }

        protected PrismApplication(IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        protected override ContainerBase CreateContainer()
        {
            return new UnityContainerAdapter();
        }
    }

    internal sealed class UnityContainerAdapter : ContainerBase
    {
        private readonly IUnityContainer _container = new UnityContainer();

        protected override void RegisterType(Type from, Type to, bool singleton)
        {
            if (singleton)
            {
                _container.RegisterSingleton(from, to);
            }
            else
            {
                _container.RegisterType(from, to);
            }
        }

        protected override void RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, instance);
        }

        protected override object Resolve(Type type, INavigationService navigationService)
        {
            return _container.Resolve(type, new DependencyOverride(typeof(INavigationService), navigationService));
        }
    }
}
