// Stands in for what the Android platform shows: the page on top, alerts and action sheets. It
// prints each page that comes on top and each dialog, and answers dialogs from a queue that a
// driver or test fills (with nothing queued, as the cancel button would). It creates the renderers
// of the pages it shows, as the platform does, and drops them when a page leaves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        static readonly object gate = new object();
        static readonly object subscriber = new object();
        static Application application;
        static Page shownPage;
        static Timer poll;
        static int polling;
        static Context context;
        static readonly Dictionary<Page, List<IVisualElementRenderer>> rendered = new Dictionary<Page, List<IVisualElementRenderer>>();

        /// <summary>
        /// Answers for the coming alerts and action sheets, in order: a button's text. An alert is
        /// accepted when its answer equals its accept text; an action sheet chooses the answer.
        /// </summary>
        public static Queue<string> Answers { get; } = new Queue<string>();

        /// <summary>
        /// Every alert ("title | message") and action sheet ("title") shown, in order.
        /// </summary>
        public static List<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// The page a person sees: the top modal page, else the main page, looking into
        /// navigation, tabbed and flyout pages for the page they show.
        /// </summary>
        public static Page TopPage
        {
            get
            {
                var app = application ?? Application.Current;
                var page = app?.MainPage;
                var modals = page?.Navigation.ModalStack;
                if (modals != null && modals.Count > 0)
                    page = modals[modals.Count - 1];
                while (true)
                {
                    var inner = page is NavigationPage navigationPage ? navigationPage.CurrentPage
                        : page is TabbedPage tabbedPage ? tabbedPage.CurrentPage
                        : page is FlyoutPage flyoutPage ? flyoutPage.Detail
                        : null;
                    if (inner == null)
                        return page;
                    page = inner;
                }
            }
        }

        /// <summary>
        /// Called when the activity loads the application: shows its pages from now on.
        /// </summary>
        internal static void Start(Application app, Context activity)
        {
            lock (gate)
            {
                context = activity;
                if (application == null)
                {
                    MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => ShowAlert(args));
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => ShowActionSheet(args));
                    poll = new Timer(_ => Poll(), null, 100, 100);
                }
                else
                {
                    application.DescendantAdded -= OnDescendantAdded;
                    application.ModalPushed -= OnModalPushed;
                }
                application = app;
                application.DescendantAdded += OnDescendantAdded;
                application.ModalPushed += OnModalPushed;
            }
            Refresh();
        }

        /// <summary>
        /// On the main thread: prints the page on top if it changed since last time, and renders it.
        /// </summary>
        public static void Refresh()
        {
            if (!Looper.MainLooper.IsCurrentThread)
            {
                Looper.MainLooper.Send(_ => Refresh(), null);
                return;
            }
            if (application == null)
                return;
            var live = new HashSet<Page>();
            EnablePages(application, live);
            lock (gate)
            {
                var page = TopPage;
                if (page != null && page != shownPage)
                    Console.WriteLine(string.IsNullOrEmpty(page.Title) ? $"Screen: ({page.GetType().Name})" : $"Screen: {page.Title} ({page.GetType().Name})");
                shownPage = page;
                Render(page, live);
            }
        }

        static void Poll()
        {
            if (Interlocked.Exchange(ref polling, 1) == 0)
                Looper.MainLooper.Post(_ =>
                {
                    polling = 0;
                    Refresh();
                }, null);
        }

        /// <summary>
        /// Renders the page on top and the pages that hold it, as the platform does: the renderer of
        /// each page and view whose type has an exported renderer (of a page that holds the top
        /// one, of that page alone) and of each view that carries effects, which attach to that
        /// renderer; the renderer of each exported table cell makes its cell. A page that is no
        /// longer in the app drops its renderers, and their effects detach.
        /// </summary>
        static void Render(Page top, HashSet<Page> live)
        {
            foreach (var left in rendered.Keys.Where(page => !live.Contains(page)).ToList())
            {
                foreach (var renderer in rendered[left])
                {
                    renderer.Element.EffectControlProvider = null;
                    Platform.SetRenderer(renderer.Element, null);
                }
                rendered.Remove(left);
            }
            for (var page = top; page != null && !rendered.ContainsKey(page); page = page.Parent as Page)
            {
                var renderers = rendered[page] = new List<IVisualElementRenderer>();
                var elements = page == top ? new Element[] { page }.Concat(Descendants(page)) : new Element[] { page };
                foreach (var element in elements)
                {
                    if (element is VisualElement visual && (Registrar.Registered.GetHandlerTypeForObject(visual) != null || visual.Effects.Count > 0))
                        renderers.Add(Platform.CreateRendererWithContext(visual, context));
                    if (element is TableView table)
                        foreach (var cell in table.Root.SelectMany(section => section))
                            Registrar.Registered.GetHandlerForObject<CellRenderer>(cell)?.GetCell(cell, null, null, context);
                }
            }
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Waits until the page on top meets the condition; returns it, or null after the timeout.
        /// </summary>
        public static Page WaitFor(Func<Page, bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                var page = TopPage;
                if (page != null && condition(page))
                {
                    Refresh();
                    return page;
                }
                if (DateTime.UtcNow > end)
                    return null;
                Thread.Sleep(20);
            }
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            EnablePages(e.Element);
        }

        static void OnModalPushed(object sender, ModalPushedEventArgs e)
        {
            EnablePages(e.Modal);
        }

        /// <summary>
        /// A page shows its dialogs only once the platform has it, so every page shown is enabled;
        /// each is added to <paramref name="pages"/> if given.
        /// </summary>
        static void EnablePages(Element element, HashSet<Page> pages = null)
        {
            if (element is Page page)
            {
                if (!page.IsPlatformEnabled)
                    page.IsPlatformEnabled = true;
                pages?.Add(page);
            }
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<Page>().ToList())
                EnablePages(child, pages);
            if (element is Application app && app.MainPage != null)
            {
                EnablePages(app.MainPage, pages);
                foreach (var modal in app.MainPage.Navigation.ModalStack.ToList())
                    EnablePages(modal, pages);
            }
        }

        static string NextAnswer()
        {
            lock (Answers)
            {
                return Answers.Count > 0 ? Answers.Dequeue() : null;
            }
        }

        static void ShowAlert(AlertArguments args)
        {
            var buttons = args.Accept == null ? args.Cancel : $"{args.Accept}/{args.Cancel}";
            Console.WriteLine($"Alert: {args.Title} | {args.Message} [{buttons}]");
            lock (Alerts)
            {
                Alerts.Add($"{args.Title} | {args.Message}");
            }
            var answer = NextAnswer() ?? args.Cancel;
            args.SetResult(answer != null && answer == args.Accept);
        }

        static void ShowActionSheet(ActionSheetArguments args)
        {
            var buttons = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel }).Where(b => b != null);
            Console.WriteLine($"Action sheet: {args.Title} [{string.Join("/", buttons)}]");
            lock (Alerts)
            {
                Alerts.Add(args.Title);
            }
            args.SetResult(NextAnswer() ?? args.Cancel);
        }
    }
}
