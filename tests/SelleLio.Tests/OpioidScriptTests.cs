/*
 * Tests the OAT scripts tab of a patient workspace for both kinds of opioid script. It covers
 * listing with its placeholder and error rows, opening, faxing and printing, cancelling, and
 * creating scripts. OatTab resets the server and may arrange its store before the app opens the
 * patient, and Dispose resets it again after each test, so tests may change the store freely.
 * Open, OpenCancel and OpenCreate each return only after the pushed page's view model has finished
 * loading. OpenCancel goes through the script's detail page first, and Stored reads the server
 * copy of a script key.
 */
using System;
using System.Linq;
using SelleLio.Models;
using SelleLio.ViewModels;
using SelleLio.Views;
using WebApi;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class OpioidScriptTests : IDisposable
    {
        /// <summary>
        /// Leaves the server as seeded for the other tests.
        /// </summary>
        public void Dispose() => WebApiServer.Reset();

        /// <summary>
        /// Signs in (the server as seeded, then <paramref name="arrange"/>d), taps the patient and
        /// selects the "OAT Scripts" tab.
        /// </summary>
        static OpioidScriptsPageViewModel OatTab(int patientId, out OpioidScriptsPage tab, Action<Store> arrange = null)
        {
            // Resetting before arrange means a second OatTab call in the same test drops that
            // test's earlier changes. arrange edits the store before the app loads the list.
            WebApiServer.Reset();
            arrange?.Invoke(WebApiServer.Store);
            var workspace = WorkspaceTests.OpenPatient(patientId);
            tab = workspace.Children.OfType<OpioidScriptsPage>().Single();
            workspace.CurrentPage = tab;
            var scripts = (OpioidScriptsPageViewModel)tab.BindingContext;
            // Only the Loading placeholder is excluded, so a list holding just the no-scripts row
            // or the error row also ends the wait.
            WaitUntil(() => !scripts.IsBusy && scripts.Scripts.FirstOrDefault() is ScriptModel first && !first.Overview.StartsWith("Loading"), "the opioid scripts");
            return scripts;
        }

        /// <summary>
        /// Waits until a row with that script key exists and returns it.
        /// </summary>
        static ScriptModel Row(OpioidScriptsPageViewModel tab, string key) => WaitFor(() => tab.Scripts.FirstOrDefault(s => s.ScriptKey == key), key);

        /// <summary>
        /// Taps the script's row.
        /// </summary>
        static T Open<T>(OpioidScriptsPage tabPage, string key) where T : Page
        {
            var tab = (OpioidScriptsPageViewModel)tabPage.BindingContext;
            Find<ListView>(tabPage).NotifyRowTapped(tab.Scripts.IndexOf(Row(tab, key)), null);
            var page = WaitFor<T>();
            // Script is read by reflection from the view model's runtime type, so the concrete
            // view model must declare a Script property. Its value must be non-null before the
            // page is returned.
            WaitUntil(() => page.BindingContext is OpioidScriptPageViewModel details && !details.IsBusy
                && details.GetType().GetProperty("Script").GetValue(details) != null, key + " to open");
            return page;
        }

        static CancelOpioidScriptPageViewModel OpenCancel(OpioidScriptsPage tabPage, string key, out Page page)
        {
            // Keys starting with MS open on the methadone page, and others on SuboxoneScriptPage.
            // Each page's Cancel button pushes the matching cancel page.
            Tap(Button(key.StartsWith("MS") ? Open<MethadoneScriptPage>(tabPage, key) : Open<SuboxoneScriptPage>(tabPage, key), "Cancel"));
            page = WaitFor(() => Top is CancelMethadoneScriptPage || Top is CancelSuboxoneScriptPage ? Top : null, "the cancel page");
            var cancel = (CancelOpioidScriptPageViewModel)page.BindingContext;
            // Waits for the prefilled cancel type, which the methadone test relies on for the
            // stored reason.
            WaitUntil(() => cancel.SelectedCancelType != null && !cancel.IsBusy, "the cancel prefill");
            return cancel;
        }

        static CreateOpioidScriptPageViewModel OpenCreate<T>(OpioidScriptsPageViewModel tab, OpioidScriptsPage tabPage) where T : Page
        {
            // AddMethadoneScriptCommand serves as the sign that the tab is idle, for both kinds of
            // script. T decides which New button is tapped.
            WaitUntil(() => tab.AddMethadoneScriptCommand.CanExecute(), "the tab to settle");
            Tap(Button(tabPage, typeof(T) == typeof(CreateMethadoneScriptPage) ? "New Meth" : "New Sub"));
            var form = (CreateOpioidScriptPageViewModel)WaitFor<T>().BindingContext;
            // Waits for the provider prefill and for both the form and the tab to be idle.
            WaitUntil(() => form.Provider != null && !form.IsBusy && !tab.IsBusy, "the prefilled form");
            return form;
        }

        /// <summary>
        /// Reads the server record by script key. First throws if there is none.
        /// </summary>
        static StoreScript Stored(string key) => WebApiServer.Store.Scripts.First(s => s.ScriptKey == key);

        /// <summary>
        /// Whether the cancel page shows its carry and in-stock sections.
        /// </summary>
        static bool[] DoseSections(Page page) => new[] { "Carry Doses: ", "In Stock Dosses: " }.Select(title => Find<Label>(page, l => l.Text == title).IsVisible).ToArray();

        [Fact]
        public void OatTabListsScriptsThenNoneOrAnError()
        {
            // Patient 101's current scripts are listed in this key order, and MS1002 shows the
            // print icon.
            var tab = OatTab(101, out _);
            Assert.Equal(new[] { "MS1003", "MS1002", "MS1001" }, tab.Scripts.Select(s => s.ScriptKey));
            Assert.True(Row(tab, "MS1002").PrintIcon);
            // With sessions ended, a refresh shows an error row instead of the scripts.
            ServerEndsSessions();
            tab.RefreshCommand.Execute();
            WaitFor(() => tab.Scripts.FirstOrDefault(s => s.Overview == "Error loading scripts."), "the error row after a refresh");

            tab = OatTab(107, out var page);
            // A patient without scripts gets one placeholder row. Tapping it opens nothing and
            // leaves the tab idle.
            Assert.Equal("The patient has no scripts", tab.Scripts.Single().Overview);
            Find<ListView>(page).NotifyRowTapped(0, null);
            Assert.False(tab.IsBusy);

            // Revoking the permission in the store makes Load all end in the error row. The resets
            // in OatTab and Dispose undo the change.
            WebApiServer.Store.UserById(1).Permissions.CanViewPatientOpioidScripts = false;
            Tap(Button(page, "Load all"));
            WaitFor(() => tab.Scripts.FirstOrDefault(s => s.Overview == "Error loading scripts."), "the error row");
        }

        [Fact]
        public void LoadAllShowsTheLoadingRowThenOldScriptsAndRefreshHidesThem()
        {
            var tab = OatTab(101, out var page);
            // Holding the store's Sync lock keeps the load pending, so the Loading row can be
            // asserted before any data arrives. The lock is released before the test waits for
            // MS1004.
            lock (WebApiServer.Store.Sync)
            {
                Tap(Button(page, "Load all"));
                Assert.Equal("Loading the patient's opioid scripts", tab.Scripts.Single().Overview);
            }
            Row(tab, "MS1004");
            // RefreshCommand can run only once the load has ended. The refresh then returns to the
            // three current scripts, without the old MS1004.
            WaitUntil(() => tab.RefreshCommand.CanExecute(), "the load to end");
            tab.RefreshCommand.Execute();
            WaitUntil(() => !tab.IsRefreshing && tab.Scripts.All(s => s.ScriptKey != "MS1004") && tab.Scripts.Count == 3, "the current scripts");
        }

        [Fact]
        public void SignedMethadoneAndSuboxoneScriptsShowTheirSignature()
        {
            OatTab(101, out var tabPage);
            var page = Open<MethadoneScriptPage>(tabPage, "MS1002");
            // The detail page is titled with the script key.
            Assert.Equal("MS1002", page.Title);
            Assert.NotNull(((OpioidScriptPageViewModel)page.BindingContext).Signature);
            Tap(page, "Close");

            // Patient 102 holds the SB1005 script.
            OatTab(102, out tabPage);
            var suboxone = (OpioidScriptPageViewModel)Open<SuboxoneScriptPage>(tabPage, "SB1005").BindingContext;
            Assert.NotNull(suboxone.Signature);
        }

        [Fact]
        public void SignedScriptIsFaxedToItsPharmacy()
        {
            OatTab(101, out var tabPage);
            Tap(Button(Open<MethadoneScriptPage>(tabPage, "MS1002"), "Fax"));
            WaitForAlert("The script MS1002 has been faxed to King Street Pharmacy");
            // Faxing is counted in the stored PrintCount, which reads 2 afterwards.
            Assert.Equal(2, Stored("MS1002").PrintCount);
        }

        [Fact]
        public void MultiPharmacySeriesIsPrintedRemotely()
        {
            // arrange marks every script of series 2 as signed before the app loads the list.
            OatTab(105, out var tabPage, store => store.Scripts.Where(s => s.SeriesId == 2).ToList().ForEach(s => s.IsSigned = true));
            var page = Open<MethadoneScriptPage>(tabPage, "MS1009");
            foreach (var button in new[] { "Fax", "Print" })
            {
                // Answering Cancel to the choice that Fax and Print each offer must deliver
                // nothing. The busy flag is awaited so each tap finishes before the next.
                Answer("Cancel");
                Tap(Button(page, button));
                WaitUntil(() => !((BaseViewModel)page.BindingContext).IsBusy, "the cancelled " + button);
            }
            Assert.Empty(WebApiServer.Store.Deliveries);
            // Choosing the multi-pharmacy remote print prints every script of the series exactly
            // once.
            Answer("Remote Print As A Multi-Pharmacy Script");
            Tap(Button(page, "Print"));
            WaitForAlert("The multi pharmacy script MS1009 and all related scripts have been printed remotely");
            Assert.All(WebApiServer.Store.Scripts.Where(s => s.SeriesId == 2), s => Assert.Equal(1, s.PrintCount));
        }

        [Fact]
        public void MethadoneScriptIsCancelledWithItsCarryAndInStockDoses()
        {
            OatTab(101, out var tabPage);
            var cancel = OpenCancel(tabPage, "MS1002", out var page);
            // DoseSections matches labels on their exact text, including the spelling of the
            // in-stock title. Both sections are shown for this script.
            Assert.Equal(new[] { true, true }, DoseSections(page));
            // With the prefilled cancel type, the stored reason becomes the type text, a colon and
            // this comment.
            cancel.Comments = "Moved away";
            Answer("Yes");
            Tap(Button(page, "Cancel"));
            WaitUntil(() => Stored("MS1002").IsCancelled, "the cancellation");
            Assert.Equal("Patient request: Moved away", Stored("MS1002").CancellationReason);
            // Cancelling also sets the in-stock cancel type on the stored script.
            Assert.NotNull(Stored("MS1002").InStockCancelType);

            // A script whose end date equals its start date shows neither dose section on the
            // cancel page.
            OatTab(101, out tabPage, store => Stored("MS1003").EndDate = Stored("MS1003").StartDate);
            OpenCancel(tabPage, "MS1003", out page);
            Assert.Equal(new[] { false, false }, DoseSections(page));
        }

        [Fact]
        public void ScriptCancelledElsewhereShowsItsAlertInsteadOfTheCancelPage()
        {
            OatTab(101, out var tabPage);
            Page page = Open<MethadoneScriptPage>(tabPage, "MS1002");
            // The server copy is cancelled after the page opened, so Cancel shows the error alert
            // instead of pushing the cancel page. No restore is needed, because the next OatTab
            // and Dispose reset the store.
            Stored("MS1002").IsCancelled = true;
            Tap(Button(page, "Cancel"));
            WaitForAlert("Methadone script cancellation error | The script is already cancelled");

            OatTab(102, out tabPage);
            page = Open<SuboxoneScriptPage>(tabPage, "SB1005");
            Stored("SB1005").IsCancelled = true;
            Tap(Button(page, "Cancel"));
            WaitForAlert("Suboxone script cancellation error | The script is already cancelled");
        }

        [Fact]
        public void SuboxoneScriptIsCancelledUnlessTheConfirmationIsRefused()
        {
            OatTab(102, out var tabPage);
            OpenCancel(tabPage, "SB1005", out var page);
            Assert.Equal(new[] { true, true }, DoseSections(page));
            // Refusing the confirmation leaves the script active and the cancel page on top. The
            // second attempt, answered Yes, cancels it.
            Answer("No");
            Tap(Button(page, "Cancel"));
            WaitForAlert("Are you sure you want to cancel this script?");
            Assert.False(Stored("SB1005").IsCancelled);
            Assert.Same(page, Top);

            Answer("Yes");
            Tap(Button(page, "Cancel"));
            WaitUntil(() => Stored("SB1005").IsCancelled, "the cancellation");
        }

        [Fact]
        public void MethadoneScriptIsCreatedAfterTheDoseChangeWarning()
        {
            var tab = OatTab(101, out var tabPage);
            var form = OpenCreate<CreateMethadoneScriptPage>(tab, tabPage);
            // The creation form starts with a prefill message and the auto-sign text. The drug
            // type is chosen on the picker bound to DrugTypes.
            Assert.Contains("The monitor days have been prefilled", form.Messages);
            Assert.True(form.ShowAutoSignString);
            Find<Picker>(Top, p => p.ItemsSource == form.DrugTypes).SelectedItem = "Kadian";
            // A 70 mg daily dose typed into the first entry splits into one 50 mg and one 20 mg
            // capsule, as the generated instructions show.
            Type(Find<Entry>(Top), "70");
            Assert.Equal("70 mg daily = 1 x 50 mg + 1 x 20 mg capsule(s)", form.AutoGeneratedDispenseInstructions);

            Tap(Button(Top, "Change"));
            var pharmacies = (PharmacySelectionPageViewModel)WaitFor<PharmacySelectionPage>().BindingContext;
            // The pharmacy is chosen by executing the selection command with the matching entry.
            // Save becomes executable once it is set.
            pharmacies.SelectPharmacyCommand.Execute(pharmacies.MatchingPharmacies.First(p => p.Name == "Bloor West Pharmacy"));
            WaitUntil(() => form.Pharmacy.Name == "Bloor West Pharmacy" && form.SaveCommand.CanExecute(), "the chosen pharmacy");

            int before = WebApiServer.Store.Scripts.Count;
            // The Yes is queued for the dose-change warning raised on Save. The new store record
            // is the first one past the earlier count.
            Answer("Yes");
            Tap(WaitFor<CreateMethadoneScriptPage>(), "Save");
            var created = WaitFor(() => WebApiServer.Store.Scripts.Skip(before).FirstOrDefault(), "the new script");
            WaitForAlert("affect the Daily Dose");
            // With the auto-sign text shown, the created script is signed without any drawing. It
            // also keeps pharmacy id 4 and the generated instructions.
            Assert.True(created.IsSigned);
            Assert.Equal(4, created.PharmacyId);
            Assert.Equal(form.AutoGeneratedDispenseInstructions, created.DispenseInstructions);
            // The new key must also appear as a row in the tab.
            Row(tab, created.ScriptKey);
        }

        [Fact]
        public void SuboxoneScriptIsCreatedWithADrawnSignature()
        {
            var tab = OatTab(103, out var tabPage);
            var form = OpenCreate<CreateSuboxoneScriptPage>(tab, tabPage);
            // Patient 103's form is prefilled with two doses, 8 mg and 4 mg, each split into
            // tablets.
            Assert.Equal("Dose 1: 8 mg = 1 x 8 mg tablet(s); Dose 2: 4 mg = 2 x 2 mg tablet(s)", form.AutoGeneratedDispenseInstructions);

            Tap(Button(Top, "Sign"));
            var signature = WaitFor<SignaturePage>();
            // A drawn stroke replaces the auto-sign. The stored script must keep that signature
            // and the ScriptDrugType.Suboxone type.
            Find<SignaturePad.Forms.SignaturePadView>(signature).SignaturePadCanvas.AddStroke(new[] { new Point(10, 40), new Point(60, 10), new Point(120, 50) });
            Tap(signature, "Save");
            WaitUntil(() => form.ShowSignature, "the drawn signature");

            int before = WebApiServer.Store.Scripts.Count;
            Tap(WaitFor<CreateSuboxoneScriptPage>(), "Save");
            var created = WaitFor(() => WebApiServer.Store.Scripts.Skip(before).FirstOrDefault(), "the new script");
            Assert.Equal(form.Signature, created.Signature);
            Assert.Equal(ScriptDrugType.Suboxone, created.Type);
            Row(tab, created.ScriptKey);
        }

        [Fact]
        public void WarningAnsweredNoDoesNotCreateTheScript()
        {
            var tab = OatTab(101, out var tabPage);
            var form = OpenCreate<CreateMethadoneScriptPage>(tab, tabPage);
            int before = WebApiServer.Store.Scripts.Count;
            // Setting the first daily dose to 80 raises the Daily Dose warning on Save. Answering
            // No keeps the form open and creates nothing.
            form.DailyDose1 = 80;
            Answer("No");
            Tap(Top, "Save");
            WaitForAlert("affect the Daily Dose");
            WaitUntil(() => !form.IsBusy, "the save to stop");
            Assert.IsType<CreateMethadoneScriptPage>(Top);
            Assert.Equal(before, WebApiServer.Store.Scripts.Count);
        }

        [Fact]
        public void DosesOffTheStepGiveNoGeneratedInstructions()
        {
            var tab = OatTab(101, out var tabPage);
            var form = OpenCreate<CreateMethadoneScriptPage>(tab, tabPage);
            form.DrugType = "Kadian";
            // Unlike 70 mg above, 65 mg with this drug type cannot be split, so the instructions
            // fall back to the failure message and are marked invalid. The form is then cancelled,
            // answering Yes to the question Cancel raises.
            form.DailyDose1 = 65;
            Assert.False(form.AreAutoGeneratedDispenseInstructionsValid);
            Assert.Equal("Could not automatically generate dispense instructions.", form.AutoGeneratedDispenseInstructions);
            Answer("Yes");
            Tap(Top, "Cancel");

            form = OpenCreate<CreateSuboxoneScriptPage>(tab, tabPage);
            // A 1.25 mg first dose on the other form gives the same failure message.
            form.DailyDose1 = 1.25M;
            Assert.Equal("Could not automatically generate dispense instructions.", form.AutoGeneratedDispenseInstructions);
        }

        [Fact]
        public void ServerErrorShowsItsAlert()
        {
            var tab = OatTab(103, out var tabPage);
            var form = OpenCreate<CreateSuboxoneScriptPage>(tab, tabPage);
            // A zero first dose is refused on Save with an alert, and the form stays on top.
            form.DailyDose1 = 0;
            Tap(Top, "Save");
            WaitForAlert("Each dose must be more than 0 mg");
            Assert.IsType<CreateSuboxoneScriptPage>(Top);
        }
    }
}
