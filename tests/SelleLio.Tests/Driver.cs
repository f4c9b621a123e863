using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SelleLio.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SelleLio.Tests
{
    /// <summary>
    /// Uses the app as a person would: starts it as AndroidHost does, finds what is on screen,
    /// types, taps and answers alerts.
    /// </summary>
    public static class Driver
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Starts the app through MainActivity, as Android does, and waits for its first page.
        /// </summary>
        public static MainActivity Start()
        {
            Screen.Answers.Clear();
            var activity = new MainActivity();
            activity.Create(null);
            return activity;
        }

        public static Page Top => Screen.TopPage;

        /// <summary>
        /// Waits until a page of the given type is on top.
        /// </summary>
        public static T WaitFor<T>() where T : Page
        {
            return (T)Screen.WaitFor(page => page is T, Timeout) ?? throw new Exception($"{typeof(T).Name} never came on top; on top: {Top?.GetType().Name}");
        }

        public static void WaitUntil(Func<bool> condition, string what)
        {
            var end = DateTime.Now + Timeout;
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new Exception("Timed out waiting for " + what + "; on top: " + Top?.GetType().Name + "; alerts: " + string.Join(" / ", Screen.Alerts));
                }
                Thread.Sleep(50);
            }
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        public static T Find<T>(Page page, Func<T, bool> match = null) where T : Element
        {
            return Descendants(page).OfType<T>().First(e => match == null || match(e));
        }

        public static Button Button(Page page, string text) => Find<Button>(page, b => b.Text == text);

        public static void Tap(Button button)
        {
            if (!button.IsEnabled)
            {
                throw new InvalidOperationException(button.Text + " cannot be tapped");
            }
            ((IButtonController)button).SendClicked();
        }

        public static void Tap(Page page, string toolbarItemText)
        {
            ((IMenuItemController)page.ToolbarItems.First(i => i.Text == toolbarItemText)).Activate();
        }

        /// <summary>
        /// Queues the answer for the next alert or action sheet.
        /// </summary>
        public static void Answer(string button) => Screen.Answers.Enqueue(button);

        public static void WaitForAlert(string text)
        {
            WaitUntil(() => Screen.Alerts.Any(a => a.Contains(text)), "an alert with \"" + text + "\"");
        }
    }
}
