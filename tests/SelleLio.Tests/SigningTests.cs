/*
 * Exercises prescription signing against the in-process WebApiServer. Each test selects the
 * unsigned segment of the main page, opens a script's sign page, and then autosigns it or draws a
 * signature. The tests then check both the page's buttons and the server's stored scripts and
 * deliveries. Open, Press, Close, Autosign and DrawAndSave each wait for the page to leave its
 * busy state, and Autosign and DrawAndSave also wait for server records, because loads and
 * signings run asynchronously. Server data is reset before each test, because signing changes it.
 */
using System.Linq;
using SelleLio.ViewModels;
using SelleLio.Views;
using SignaturePad.Forms;
using WebApi;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class SigningTests
    {
        // Each test signs scripts, so each starts from the seed (once Driver has started the server).
        public SigningTests()
        {
            // RunClassConstructor makes sure Driver's static constructor has run before Reset,
            // without touching any of Driver's members.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Driver).TypeHandle);
            WebApiServer.Reset();
        }

        /// <summary>
        /// Signs in and switches the title bar's segmented control to the unsigned-scripts list.
        /// The user bcarter also has to enter a two-factor code, which appears only after the first
        /// Login.
        /// </summary>
        static MainPageViewModel UnsignedList(string userName = "amorgan")
        {
            var login = SignIn(userName);
            if (userName == "bcarter")
            {
                var code = login.FindByName<Entry>("txtTwoFactorCode");
                WaitUntil(() => code.IsVisible, "the two-factor code");
                Type(code, "246810");
                Tap(Button(login, "Login"));
            }
            var page = WaitFor<MainPage>();
            var viewModel = (MainPageViewModel)page.BindingContext;
            WaitUntil(() => viewModel.NumberOfRecordsLabel != null, "the main page to load");
            ((SegmentedControl.FormsPlugin.Abstractions.SegmentedControl)((CustomTitlePage)page).TitleView).SelectedSegment = 2;
            Assert.True(Find<ListView>(page, l => l.ItemsSource == viewModel.UnsignedScripts).IsVisible);
            return viewModel;
        }

        static Page Open(MainPageViewModel viewModel, int id)
        {
            var main = WaitFor<MainPage>();
            var list = Find<ListView>(main, l => l.ItemsSource == viewModel.UnsignedScripts);
            // Waits for the script to appear in the list, because the list fills after sign-in.
            var script = WaitFor(() => viewModel.UnsignedScripts.FirstOrDefault(s => s.Id == id), "unsigned script " + id);
            list.NotifyRowTapped(viewModel.UnsignedScripts.IndexOf(script), null);
            // Each sign page sets its Script last on arrival.
            WaitUntil(() => Top.BindingContext is SignScriptPageViewModel sign && sign.GetType().GetProperty("Script").GetValue(sign) == script, "the sign page of " + script.ScriptKey);
            return Top;
        }

        /// <summary>
        /// Reads the server's copy of a script, so assertions see what the app sent rather than
        /// what it shows.
        /// </summary>
        static StoreScript Stored(int id) => WebApiServer.Store.Scripts.First(s => s.Id == id);

        /// <summary>
        /// Taps the sign page's button once the page is no longer busy.
        /// </summary>
        static void Press(Page page, string button)
        {
            WaitUntil(() => !((BaseViewModel)page.BindingContext).IsBusy && Button(page, button).IsEnabled, button + " to be enabled");
            Tap(Button(page, button));
        }

        static void Close(Page page)
        {
            // Waits until the page is idle before tapping Close, then waits for the main page to
            // come back.
            WaitUntil(() => !((BaseViewModel)page.BindingContext).IsBusy, "the page to be idle");
            Tap(page, "Close");
            WaitFor<MainPage>();
        }

        static void Autosign(Page page, int id)
        {
            Press(page, "Autosign");
            // All four conditions must hold together. The server has signed the script, the page
            // is idle, Fax is visible and Sign is hidden.
            WaitUntil(() => Stored(id).IsSigned && !((BaseViewModel)page.BindingContext).IsBusy && Button(page, "Fax").IsVisible && !Button(page, "Sign").IsVisible, "script " + id + " auto-signed");
        }

        static void DrawAndSave(Page page)
        {
            Press(page, "Sign");
            var signature = WaitFor<SignAndSavePage>();
            var save = signature.ToolbarItems.First(i => i.Text == "Save");
            // Save stays disabled until the pad has at least one stroke, as the two asserts around
            // AddStroke show.
            Assert.False(save.IsEnabled);
            var pad = Find<SignaturePadView>(signature);
            pad.SignaturePadCanvas.AddStroke(new[] { new Point(10, 40), new Point(60, 10), new Point(120, 50) });
            Assert.True(save.IsEnabled);
            Tap(signature, "Save");
            // Top == page confirms the signature page has closed and control is back on the sign
            // page.
            WaitUntil(() => Top == page && !((BaseViewModel)page.BindingContext).IsBusy && Button(page, "Fax").IsVisible, "the signed script's page");
        }

        [Fact]
        public void UnsignedListShowsTheUsersScriptsAndOpensEachKindsSignPage()
        {
            var viewModel = UnsignedList();
            // These six are the seeded unsigned scripts of amorgan. Scripts 9 and 10 are left out
            // of the loop.
            WaitUntil(() => viewModel.UnsignedScripts.Count == 6, "the unsigned scripts");
            Assert.Equal(new[] { 3, 9, 10, 14, 15, 17 }, viewModel.UnsignedScripts.Select(s => s.Id).OrderBy(i => i));
            // Each pair maps a seeded script id to the sign page type it must open.
            foreach (var (id, page) in new[] { (3, typeof(SignMethadoneScriptPage)), (14, typeof(SignGeneralScriptPage)), (15, typeof(SignCommentBasedScriptPage)), (17, typeof(SignCannabinoidScriptPage)) })
            {
                var sign = Open(viewModel, id);
                Assert.IsType(page, sign);
                WaitUntil(() => sign.Title == Stored(id).ScriptKey, "the sign page's title");
                Close(sign);
            }
        }

        [Fact]
        public void AutosignSignsEachKindOnTheServer()
        {
            var viewModel = UnsignedList();
            foreach (var id in new[] { 3, 14, 15, 17 })
            {
                Autosign(Open(viewModel, id), id);
                Close(Top);
                // After Close the list reloads, and the signed script must drop out of it.
                WaitUntil(() => viewModel.UnsignedScripts.All(s => s.Id != id), "script " + id + " to leave the list");
            }
        }

        [Fact]
        public void AutosignIsNotOfferedWithoutThePermission()
        {
            // Changes the user on the server before sign-in, so the permission arrives with the
            // login.
            WebApiServer.Store.Users.First(u => u.UserName == "amorgan").CanAutoSign = false;
            var page = Open(UnsignedList(), 3);
            Assert.False(Button(page, "Autosign").IsVisible);
            Assert.True(Button(page, "Sign").IsVisible);
        }

        [Fact]
        public void DrawnSignatureSignsEachKindOnTheServer()
        {
            var viewModel = UnsignedList();
            foreach (var id in new[] { 3, 14, 17 })
            {
                DrawAndSave(Open(viewModel, id));
                Assert.True(Stored(id).IsSigned);
                // Checks that the stored signature starts with the PNG file signature bytes.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Stored(id).Signature.Take(4));
                Close(Top);
                WaitUntil(() => viewModel.UnsignedScripts.All(s => s.Id != id), "script " + id + " to leave the list");
            }
        }

        [Fact]
        public void SigningOneScriptOfASeriesSignsTheWholeSeries()
        {
            var viewModel = UnsignedList();
            var other = WaitFor(() => viewModel.UnsignedScripts.FirstOrDefault(s => s.Id == 10), "the series' other script");
            var page = Open(viewModel, 9);
            Assert.False(Button(page, "Autosign").IsVisible);
            DrawAndSave(page);
            Assert.True(Stored(10).IsSigned);
            Assert.True(other.IsSigned);
            Close(page);
            WaitUntil(() => viewModel.UnsignedScripts.All(s => s.Id != 9 && s.Id != 10), "the series to leave the list");
        }

        [Fact]
        public void SignedScriptIsFaxedAndPrintedFromItsSignPage()
        {
            var viewModel = UnsignedList();
            var page = Open(viewModel, 9);
            DrawAndSave(page);
            // Cancel at each prompt must send nothing, which the delivery list below bears out.
            foreach (var button in new[] { "Fax", "Print" })
            {
                Answer("Cancel");
                Press(page, button);
            }
            // The multi-pharmacy fax sends both scripts of the series, and the single-script
            // remote print sends only 9. That gives the three deliveries in this order.
            Answer("Fax As A Multi-Pharmacy Script");
            Press(page, "Fax");
            WaitForAlert("all related scripts have been faxed");
            Answer("Remote Print This Script Only");
            Press(page, "Print");
            WaitForAlert("has been printed remotely to King Street Pharmacy");
            Assert.Equal(new[] { "9 Fax", "10 Fax", "9 RemotePrint" }, WebApiServer.Store.Deliveries.Select(d => d.ScriptId + " " + d.Kind));
            Close(page);
            WaitUntil(() => viewModel.UnsignedScripts.All(s => s.Id != 9), "the series to leave the list");

            page = Open(viewModel, 17);
            Autosign(page, 17);
            // No answer is set for the cannabinoid script's Fax and Print. After both, PrintCount
            // must reach 2.
            Press(page, "Fax");
            WaitForAlert("has been faxed to King Street Pharmacy");
            Press(page, "Print");
            WaitUntil(() => Stored(17).PrintCount == 2, "the cannabinoid script's fax and print");
        }

        [Fact]
        public void ServerErrorIsShownAsItsAlert()
        {
            // Script 6 of bcarter is in a series with script 7, and its pharmacy has no fax
            // number. The server's message must be shown inside the page's alert.
            var viewModel = UnsignedList("bcarter");
            var page = Open(viewModel, 6);
            Autosign(page, 6);
            Assert.True(Stored(7).IsSigned);
            Assert.False(Button(page, "Print").IsEnabled);
            Answer("Fax As A Multi-Pharmacy Script");
            Press(page, "Fax");
            WaitForAlert("Suboxone script fax error | The pharmacy of SB1007 has no fax number");
            // Neither a delivery nor a print count may be recorded for the failed fax.
            Assert.Empty(WebApiServer.Store.Deliveries);
            WaitUntil(() => !((BaseViewModel)page.BindingContext).IsBusy, "the fax to end");
            Assert.Equal(0, ((SignScriptPageViewModel)page.BindingContext).Model.PrintCount);

            viewModel = UnsignedList();
            WaitFor(() => viewModel.UnsignedScripts.FirstOrDefault(s => s.Id == 14), "the unsigned general script");
            // Ending the session after the list has loaded makes the next server call, the script
            // details, fail with AuthenticationLost.
            ServerEndsSessions();
            Open(viewModel, 14);
            WaitForAlert("General script details error | AuthenticationLost");

            page = Open(UnsignedList(), 3);
            Press(page, "Sign");
            var signature = WaitFor<SignAndSavePage>();
            // The stroke enables Save, and the session is ended only after that. The failure then
            // comes from the signing call itself.
            Find<SignaturePadView>(signature).SignaturePadCanvas.AddStroke(new[] { new Point(10, 40), new Point(60, 10) });
            ServerEndsSessions();
            Tap(signature, "Save");
            WaitForAlert("Script signing error | AuthenticationLost");
            // On failure the signature page stays open and the script stays unsigned.
            Assert.Same(signature, Top);
            Assert.False(Stored(3).IsSigned);
        }
    }
}
