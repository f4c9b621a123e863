// Stand-in for Prism's page navigation (Prism.Navigation): the navigation service each view model gets
// (bound to its page), the interfaces through which view models and pages take part in navigation, and
// the NavigateAsync / GoBackAsync overloads with the modal and animation flags.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    /// <summary>Implemented by a view model: told on every arrival at and departure from its page.</summary>
    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    /// <summary>Implemented by a view model: awaited once, when its page is first navigated to.</summary>
    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    /// <summary>Implemented by a NavigationPage: when true, navigating into it leaves only the new page in it.</summary>
    public interface INavigationPageOptions
    {
        bool ClearNavigationStackOnNavigation { get; }
    }

    public static class NavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return navigationService is PageNavigationService service
                ? service.Navigate(name, parameters, useModalNavigation, animated)
                : navigationService.NavigateAsync(name, parameters);
        }

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return navigationService is PageNavigationService service
                ? service.GoBack(parameters, useModalNavigation, animated)
                : navigationService.GoBackAsync(parameters);
        }
    }

    internal sealed class NavigationResult : INavigationResult
    {
        public NavigationResult(Exception exception)
        {
            Exception = exception;
        }

        public bool Success => Exception == null;

        public Exception Exception { get; }
    }

    /// <summary>
    /// Navigation from one page (or, with no page, from whatever is on top). Names are '/'-separated
    /// registered names; a leading '/' replaces Application.MainPage. Runs on the calling thread.
    /// Failures are written to Console.Error and returned in the result.
    /// </summary>
    internal sealed class PageNavigationService : INavigationService
    {
        private readonly Page _page;

        public PageNavigationService(Page page)
        {
            _page = page;
        }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return Navigate(name, null, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return Navigate(name, parameters, null, true);
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBack(null, null, true);
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            return GoBack(parameters, null, true);
        }

        /// <summary>The top modal page, else MainPage (null when nothing is shown).</summary>
        internal static Page TopPage()
        {
            var main = Application.Current?.MainPage;
            var modals = main?.Navigation.ModalStack;
            return modals != null && modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        internal async Task<INavigationResult> Navigate(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var app = Application.Current;
                var segments = (name ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (segments.Length == 0)
                {
                    throw new ArgumentException($"'{name}' names no page.", nameof(name));
                }
                var arguments = new NavigationParameters(parameters, NavigationMode.New);
                var root = await Build(segments);
                List<Page> left;

                if (name.StartsWith("/") || app.MainPage == null)
                {
                    left = Shown(TopPage());
                    while (app.MainPage != null && app.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        await app.MainPage.Navigation.PopModalAsync(false);
                    }
                    app.MainPage = root;
                }
                else
                {
                    var host = Host(_page ?? TopPage());
                    if (useModalNavigation != true && host.Parent is NavigationPage navigationPage && !(root is NavigationPage))
                    {
                        left = Shown(navigationPage.CurrentPage);
                        await navigationPage.PushAsync(root, animated);
                    }
                    else if (useModalNavigation != true && host.Parent is MasterDetailPage masterDetail)
                    {
                        left = Shown(masterDetail.Detail);
                        if (masterDetail.Detail is NavigationPage detail && !(root is NavigationPage))
                        {
                            await PushInto(detail, root, animated);
                        }
                        else
                        {
                            masterDetail.Detail = root;
                        }
                        if (masterDetail.IsPresented)
                        {
                            masterDetail.IsPresented = false;
                        }
                    }
                    else
                    {
                        left = Shown(TopPage());
                        await app.MainPage.Navigation.PushModalAsync(root, animated);
                    }
                }

                foreach (var page in left)
                {
                    (page.BindingContext as INavigationAware)?.OnNavigatedFrom(arguments);
                }
                await Initialize(root, arguments);
                var arrived = Created(root).ToList();
                foreach (var page in arrived)
                {
                    (page.BindingContext as INavigationAware)?.OnNavigatedTo(arguments);
                }
                foreach (var tabbed in arrived.OfType<TabbedPage>())
                {
                    tabbed.CurrentPageChanged += (sender, e) => UpdateActiveTab(tabbed);
                    UpdateActiveTab(tabbed);
                }
                return new NavigationResult(null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"NavigateAsync(\"{name}\") failed: {e}");
                return new NavigationResult(e);
            }
        }

        internal async Task<INavigationResult> GoBack(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var main = Application.Current.MainPage;
                var arguments = new NavigationParameters(parameters, NavigationMode.Back);
                var host = Host(_page ?? TopPage());
                Page left;
                Page back;
                if (useModalNavigation != true && host.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    left = navigationPage.CurrentPage;
                    await navigationPage.PopAsync(animated);
                    back = navigationPage.CurrentPage;
                }
                else if (useModalNavigation != false && main.Navigation.ModalStack.Count > 0)
                {
                    left = await main.Navigation.PopModalAsync(animated);
                    back = TopPage();
                }
                else
                {
                    throw new InvalidOperationException($"There is no page to go back to from {host.GetType().Name}.");
                }

                foreach (var page in Shown(left))
                {
                    (page.BindingContext as INavigationAware)?.OnNavigatedFrom(arguments);
                }
                foreach (var page in Shown(back))
                {
                    (page.BindingContext as INavigationAware)?.OnNavigatedTo(arguments);
                }
                return new NavigationResult(null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"GoBackAsync failed: {e}");
                return new NavigationResult(e);
            }
        }

        /// <summary>Creates the pages named by segments, each placed inside the one before it; returns the first.</summary>
        private static async Task<Page> Build(string[] segments)
        {
            var container = PrismApplicationBase.Running.Container;
            Page root = null;
            Page parent = null;
            foreach (var segment in segments)
            {
                var page = container.CreatePage(segment);
                if (parent == null)
                {
                    root = page;
                }
                else if (parent is NavigationPage navigationPage)
                {
                    await PushInto(navigationPage, page, false);
                }
                else if (parent is MasterDetailPage masterDetail)
                {
                    masterDetail.Detail = page;
                }
                else
                {
                    throw new NotSupportedException($"'{segment}' cannot be placed inside {parent.GetType().Name}.");
                }
                parent = page;
            }
            return root;
        }

        /// <summary>Pushes page onto navigationPage, then empties the rest of its stack if the page asks for that.</summary>
        private static async Task PushInto(NavigationPage navigationPage, Page page, bool animated)
        {
            await navigationPage.PushAsync(page, animated);
            if (navigationPage is INavigationPageOptions options && options.ClearNavigationStackOnNavigation)
            {
                foreach (var old in navigationPage.Navigation.NavigationStack.Where(p => p != page).ToList())
                {
                    navigationPage.Navigation.RemovePage(old);
                }
            }
        }

        /// <summary>The page that stands for page in its container: a TabbedPage child is represented by its TabbedPage.</summary>
        private static Page Host(Page page)
        {
            while (page.Parent is TabbedPage tabbed)
            {
                page = tabbed;
            }
            return page;
        }

        /// <summary>page and the pages it shows: a NavigationPage's or TabbedPage's current page, a MasterDetailPage's master and detail.</summary>
        private static List<Page> Shown(Page page)
        {
            var shown = new List<Page>();
            if (page != null)
            {
                shown.Add(page);
                var inner = page is NavigationPage navigationPage ? new[] { navigationPage.CurrentPage }
                    : page is TabbedPage tabbed ? new[] { tabbed.CurrentPage }
                    : page is MasterDetailPage masterDetail ? new[] { masterDetail.Master, masterDetail.Detail }
                    : new Page[0];
                foreach (var child in inner)
                {
                    shown.AddRange(Shown(child));
                }
            }
            return shown;
        }

        /// <summary>
        /// Awaits InitializeAsync on page's view model, then on the pages it holds (looked at only then, so a
        /// tab the parent removed while initializing is left out), parents first.
        /// </summary>
        private static async Task Initialize(Page page, INavigationParameters arguments)
        {
            if (page.BindingContext is IInitializeAsync initialize)
            {
                await initialize.InitializeAsync(arguments);
            }
            foreach (var child in Held(page).ToList())
            {
                await Initialize(child, arguments);
            }
        }

        /// <summary>page and every page it holds, parents first.</summary>
        private static IEnumerable<Page> Created(Page page)
        {
            return new[] { page }.Concat(Held(page).ToList().SelectMany(Created));
        }

        /// <summary>The pages page holds: its whole navigation stack, all its tabs, or its master and detail.</summary>
        private static IEnumerable<Page> Held(Page page)
        {
            var held = page is NavigationPage navigationPage ? navigationPage.Navigation.NavigationStack
                : page is TabbedPage tabbed ? tabbed.Children
                : page is MasterDetailPage masterDetail ? new[] { masterDetail.Master, masterDetail.Detail }
                : (IEnumerable<Page>)new Page[0];
            return held.Where(p => p != null);
        }

        /// <summary>IsActive true for the selected tab's view model, false for the others (the others first).</summary>
        private static void UpdateActiveTab(TabbedPage tabbed)
        {
            foreach (var child in tabbed.Children.OrderBy(p => p == tabbed.CurrentPage))
            {
                if (child.BindingContext is IActiveAware activeAware)
                {
                    activeAware.IsActive = child == tabbed.CurrentPage;
                }
            }
        }
    }
}
