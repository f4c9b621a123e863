// Stand-in for Prism's container abstraction (Prism.Ioc): the registrations the app makes, and the
// base class through which Prism.Unity.Forms hands the container work to Unity.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterInstance<T>(T instance);

        /// <summary>Makes TView reachable by name (default: the type's name); its view model is found by convention.</summary>
        void RegisterForNavigation<TView>(string name = null) where TView : Page;

        /// <summary>Makes TView reachable by name (default: the type's name) with TViewModel as its view model.</summary>
        void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;
    }

    /// <summary>
    /// The registry the application fills, and the resolution the navigation code needs. A container
    /// package derives from it and supplies the three abstract members.
    /// </summary>
    public abstract class ContainerBase : IContainerRegistry
    {
        private readonly Dictionary<string, Type> _views = new Dictionary<string, Type>(StringComparer.Ordinal);
        private readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        protected abstract void RegisterType(Type from, Type to, bool singleton);

        protected abstract void RegisterInstance(Type type, object instance);

        /// <summary>Resolves type, giving navigationService to every constructor that asks for an INavigationService.</summary>
        protected internal abstract object Resolve(Type type, INavigationService navigationService);

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            RegisterType(typeof(TFrom), typeof(TTo), false);
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            RegisterType(typeof(TFrom), typeof(TTo), true);
        }

        public void RegisterInstance<T>(T instance)
        {
            RegisterInstance(typeof(T), instance);
        }

        public void RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            _views[name ?? typeof(TView).Name] = typeof(TView);
        }

        public void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            RegisterForNavigation<TView>(name);
            _viewModels[typeof(TView)] = typeof(TViewModel);
        }

        internal Page CreatePage(string name)
        {
            if (!_views.TryGetValue(name, out var type))
            {
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            }
            try
            {
                return (Page)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The page's registered view model, else by name: SelleLio.Views.XPage -> SelleLio.ViewModels.XPageViewModel
        /// (null, with a line on Console.Error, when there is none).
        /// </summary>
        internal object CreateViewModel(Page page)
        {
            var viewType = page.GetType();
            if (!_viewModels.TryGetValue(viewType, out var viewModelType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
                viewModelType = viewType.Assembly.GetType(name);
                if (viewModelType == null)
                {
                    Console.Error.WriteLine($"ViewModelLocator: no view model '{name}' for {viewType.FullName}.");
                    return null;
                }
            }
            return Resolve(viewModelType, new PageNavigationService(page));
        }
    }
}
