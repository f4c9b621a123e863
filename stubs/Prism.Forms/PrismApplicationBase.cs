// Stand-in for Prism's PrismApplicationBase (Prism.Forms): the Xamarin.Forms Application that sets up
// the container and the app-level navigation service, then hands over to the app's OnInitialized.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        /// <summary>The running application; ViewModelLocator and navigation find the container here.</summary>
        internal static PrismApplicationBase Running { get; private set; }

        internal ContainerBase Container { get; }

        /// <summary>Navigation service bound to no page: it navigates from whatever page is on top.</summary>
        protected INavigationService NavigationService { get; }

        /// <summary>
        /// Creates the container, registers the built-ins (one IEventAggregator and IPageDialogService per app;
        /// INavigationService is given per page when a view model is resolved), runs the platform's and then
        /// the app's RegisterTypes, and calls OnInitialized before returning.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer initializer)
        {
            Container = CreateContainer();
            Running = this;
            Container.RegisterInstance<IEventAggregator>(new EventAggregator());
            Container.RegisterInstance<IPageDialogService>(new PageDialogService());
            NavigationService = new PageNavigationService(null);
            initializer?.RegisterTypes(Container);
            RegisterTypes(Container);
            OnInitialized();
        }

        protected abstract ContainerBase CreateContainer();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
