// Stands in for what the Android platform shows: the page on top, alerts and action sheets. It
// prints each page that comes on top and each dialog, and answers dialogs from a queue that a
// driver or test fills (with nothing queued, as the cancel button would).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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
        internal static void Start(Application app)
        {
            lock (gate)
            {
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
        /// Prints the page on top if it changed since last time.
        /// </summary>
        public static void Refresh()
        {
            if (application == null)
                return;
            EnablePages(application);
            lock (gate)
            {
                var page = TopPage;
                if (page != null && page != shownPage)
                    Console.WriteLine(string.IsNullOrEmpty(page.Title) ? $"Screen: ({page.GetType().Name})" : $"Screen: {page.Title} ({page.GetType().Name})");
                shownPage = page;
            }
        }

        static void Poll()
        {
            try
            {
                Refresh();
            }
            catch (InvalidOperationException)
            {
                // The pages changed while being looked at; the next tick looks again.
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
        /// A page shows its dialogs only once the platform has it, so every page shown is enabled.
        /// </summary>
        static void EnablePages(Element element)
        {
            if (element is Page page && !page.IsPlatformEnabled)
                page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<Page>().ToList())
                EnablePages(child);
            if (element is Application app && app.MainPage != null)
            {
                EnablePages(app.MainPage);
                foreach (var modal in app.MainPage.Navigation.ModalStack.ToList())
                    EnablePages(modal);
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
