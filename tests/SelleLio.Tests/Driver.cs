using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using SelleLio.Config;
using SelleLio.Droid;
using SelleLio.Helpers;
using SelleLio.Services;
using SelleLio.Views;
using WebApi;
using Xamarin.Essentials;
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
        /// Starts the server replacement once, on a free port, and points the app's setting at it
        /// before the app reads it.
        /// </summary>
        static Driver()
        {
            WebApiServer.Start();
            var configuration = Configuration.Instance;
            configuration.APIServerURI = WebApiServer.BaseAddress;
            configuration.ResetPasswordPageURI = WebApiServer.BaseAddress + "reset-password";
            configuration.StorePageURI = WebApiServer.BaseAddress + "store/details?id=com.example.SelleLio";
        }

        /// <summary>
        /// Starts the app through MainActivity, as Android does, on a freshly installed device
        /// (no saved settings or credentials) unless <paramref name="keepDevice"/>.
        /// </summary>
        public static MainActivity Start(bool keepDevice = false)
        {
            // The app of the test before may still be loading a page; it finishes before the next app replaces it.
            var end = DateTime.Now.AddSeconds(3);
            while (!WebApiServer.QuietFor(TimeSpan.FromMilliseconds(600)) && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            Screen.Answers.Clear();
            Screen.Alerts.Clear();
            new UserService(null).ResetLoggedInUser();
            if (!keepDevice)
            {
                Settings.RestoreDefaults();
                SecureStorage.Remove("com.syrilio.SelleLio");
                CrossFingerprint.AuthenticationStatus = FingerprintAuthenticationResultStatus.Succeeded;
                Device.SetIdiom(TargetIdiom.Phone);
            }
            // What a test starts continues on the app's main thread, as a tap's work does on a device.
            SynchronizationContext.SetSynchronizationContext(Looper.MainLooper);
            var activity = new MainActivity();
            activity.Create(null);
            return activity;
        }

        public static Page Top => Screen.TopPage;

        /// <summary>
        /// Waits until a page of the given type is on top, or is the TabbedPage of the tab on top.
        /// </summary>
        public static T WaitFor<T>() where T : Page
        {
            var page = Screen.WaitFor(top => top is T || top.Parent is TabbedPage && top.Parent is T, Timeout) ?? throw new Exception($"{typeof(T).Name} never came on top; on top: {Top?.GetType().Name}");
            return page as T ?? (T)page.Parent;
        }

        public static void WaitUntil(Func<bool> condition, string what) => WaitFor(() => condition() ? what : null, what);

        /// <summary>
        /// Waits until <paramref name="find"/>, run on the main thread between the app's work, returns something.
        /// </summary>
        public static T WaitFor<T>(Func<T> find, string what) where T : class
        {
            var end = DateTime.Now + Timeout;
            while (true)
            {
                T found = null;
                try
                {
                    Looper.MainLooper.Send(_ => found = find(), null);
                }
                catch (InvalidOperationException)
                {
                }
                if (found != null)
                {
                    return found;
                }
                if (DateTime.Now > end)
                {
                    throw new Exception("Timed out waiting for " + what + "; on top: " + Top?.GetType().Name + "; alerts: " + string.Join(" / ", Screen.Alerts));
                }
                Thread.Sleep(50);
            }
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            var children = element is TableView table
                ? table.Root.SelectMany(section => section).Cast<Element>()
                : element is ListView list && list.Header is Element header ? new[] { header }
                : ((IElementController)element).LogicalChildren;
            foreach (var child in children)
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
            T found = null;
            Looper.MainLooper.Send(_ => found = Descendants(page).OfType<T>().First(e => match == null || match(e)), null);
            return found;
        }

        /// <summary>
        /// Starts the app and signs in with user name and password, answering the biometrics
        /// prompt with <paramref name="biometrics"/>.
        /// </summary>
        public static LoginPage SignIn(string userName, string password = "Passw0rd!", string biometrics = "No")
        {
            Start();
            var login = WaitFor<LoginPage>();
            WaitUntil(() => login.FindByName<Entry>("txtUserName").IsEnabled, "the credential form");
            Type(login.FindByName<Entry>("txtUserName"), userName);
            Type(login.FindByName<Entry>("txtPassword"), password);
            Answer(biometrics);
            Tap(Button(login, "Login"));
            return login;
        }

        /// <summary>
        /// Types into an Entry or Editor on the main thread, as the keyboard does.
        /// </summary>
        public static void Type(InputView input, string text) => Looper.MainLooper.Send(_ => input.Text = text, null);

        public static Button Button(Page page, string text) => Find<Button>(page, b => b.Text == text);

        public static void Tap(Button button)
        {
            if (!button.IsEnabled)
            {
                throw new InvalidOperationException(button.Text + " cannot be tapped");
            }
            Looper.MainLooper.Send(_ => ((IButtonController)button).SendClicked(), null);
        }

        public static void Tap(Page page, string toolbarItemText)
        {
            Looper.MainLooper.Send(_ => ((IMenuItemController)page.ToolbarItems.First(i => i.Text == toolbarItemText)).Activate(), null);
        }

        /// <summary>
        /// The server forgets every session, as when it restarts, so each later call answers 401.
        /// </summary>
        public static void ServerEndsSessions()
        {
            lock (WebApiServer.Store.Sync)
            {
                WebApiServer.Store.Sessions.Clear();
            }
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
