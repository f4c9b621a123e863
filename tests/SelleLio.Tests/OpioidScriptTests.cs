using System.Linq;
using System.Threading;
using Prism.Navigation;
using SelleLio.Models;
using SelleLio.ViewModels;
using SelleLio.Views;
using WebApi;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class OpioidScriptTests
    {
        /// <summary>
        /// Signs in (the server as seeded), finds the patient and opens the "OAT Scripts" tab.
        /// </summary>
        static OpioidScriptsPageViewModel OatTab(string patientName, out OpioidScriptsPage tab, System.Action<Store> arrange = null)
        {
            WebApiServer.Reset();
            arrange?.Invoke(WebApiServer.Store);
            SignIn("amorgan");
            var main = WaitFor<MainPage>();
            var patients = (MainPageViewModel)main.BindingContext;
            WaitUntil(() => patients.NumberOfRecordsLabel != null, "the first patients");
            Find<Entry>(main).Text = patientName.Split(',')[0];
            Tap(Button(main, "Search"));
            var patient = WaitFor(() => patients.Patients.FirstOrDefault(p => p.FullName == patientName), patientName);
            // INTERIM until the workspace lands
            OpioidScriptsPageViewModel viewModel = null;
            OpioidScriptsPage page = null;
            Device.BeginInvokeOnMainThread(() => { });
            page = new OpioidScriptsPage();
            viewModel = (OpioidScriptsPageViewModel)page.BindingContext;
            viewModel.InitializeAsync(new NavigationParameters { { "model", patient } }).Wait();
            viewModel.OnNavigatedTo(new NavigationParameters());
            tab = page;
            WaitUntil(() => !viewModel.IsBusy && viewModel.Scripts.Count > 0 && viewModel.Scripts[0].Id >= 0 && !viewModel.Scripts[0].Overview.StartsWith("Loading"), "the patient's opioid scripts");
            return viewModel;
        }

        static ScriptModel Row(OpioidScriptsPageViewModel tab, string key) => WaitFor(() => tab.Scripts.FirstOrDefault(s => s.ScriptKey == key), key);

        static T Open<T>(OpioidScriptsPageViewModel tab, string key) where T : Page
        {
            tab.ShowScriptCommand.Execute(Row(tab, key));
            var page = WaitFor<T>();
            WaitUntil(() => page.BindingContext is OpioidScriptPageViewModel details && details.Model != null && !details.IsBusy, key + " to open");
            return page;
        }

        static CancelOpioidScriptPageViewModel OpenCancel(OpioidScriptsPageViewModel tab, string key, out Page page)
        {
            Tap(Button(key.StartsWith("MS") ? Open<MethadoneScriptPage>(tab, key) : Open<SuboxoneScriptPage>(tab, key), "Cancel"));
            page = WaitFor(() => Top is CancelMethadoneScriptPage || Top is CancelSuboxoneScriptPage ? Top : null, "the cancel page");
            var cancel = (CancelOpioidScriptPageViewModel)page.BindingContext;
            WaitUntil(() => cancel.SelectedCancelType != null && !cancel.IsBusy, "the cancel prefill");
            return cancel;
        }

        static CreateOpioidScriptPageViewModel OpenCreate<T>(OpioidScriptsPageViewModel tab, OpioidScriptsPage tabPage) where T : Page
        {
            WaitUntil(() => tab.AddMethadoneScriptCommand.CanExecute(), "the tab to settle");
            Tap(Button(tabPage, typeof(T) == typeof(CreateMethadoneScriptPage) ? "New Meth" : "New Sub"));
            var form = (CreateOpioidScriptPageViewModel)WaitFor<T>().BindingContext;
            WaitUntil(() => form.Provider != null && !form.IsBusy, "the prefilled form");
            return form;
        }

        static StoreScript Stored(string key) => WebApiServer.Store.Scripts.First(s => s.ScriptKey == key);

        [Fact]
        public void OatTabListsScriptsThenNoneOrAnError()
        {
            var tab = OatTab("Adams, Olivia", out _);
            Assert.Equal(new[] { "MS1003", "MS1002", "MS1001" }, tab.Scripts.Select(s => s.ScriptKey));
            Assert.True(Row(tab, "MS1002").PrintIcon);

            tab = OatTab("Davis, Mia", out var page);
            Assert.Equal("The patient has no scripts", tab.Scripts.Single().Overview);

            WebApiServer.Store.UserById(1).Permissions.CanViewPatientOpioidScripts = false;
            Tap(Button(page, "Load all"));
            WaitFor(() => tab.Scripts.FirstOrDefault(s => s.Overview == "Error loading scripts."), "the error row");
        }

        [Fact]
        public void LoadAllShowsTheLoadingRowThenOldScriptsAndRefreshHidesThem()
        {
            var tab = OatTab("Adams, Olivia", out var page);
            lock (WebApiServer.Store.Sync)
            {
                Tap(Button(page, "Load all"));
                Assert.Equal("Loading the patient's opioid scripts", tab.Scripts.Single().Overview);
            }
            Row(tab, "MS1004");
            WaitUntil(() => tab.RefreshCommand.CanExecute(), "the load to end");
            tab.RefreshCommand.Execute();
            WaitUntil(() => !tab.IsRefreshing && tab.Scripts.All(s => s.ScriptKey != "MS1004") && tab.Scripts.Count == 3, "the current scripts");
        }

        [Fact]
        public void SignedMethadoneAndSuboxoneScriptsShowTheirSignature()
        {
            var tab = OatTab("Adams, Olivia", out _);
            var page = Open<MethadoneScriptPage>(tab, "MS1002");
            Assert.Equal("MS1002", page.Title);
            Assert.NotNull(((OpioidScriptPageViewModel)page.BindingContext).Signature);
            Tap(page, "Close");

            tab = OatTab("Baker, Liam", out _);
            var suboxone = (OpioidScriptPageViewModel)Open<SuboxoneScriptPage>(tab, "SB1005").BindingContext;
            Assert.NotNull(suboxone.Signature);
        }

        [Fact]
        public void SignedScriptIsFaxedToItsPharmacy()
        {
            var tab = OatTab("Adams, Olivia", out _);
            Tap(Button(Open<MethadoneScriptPage>(tab, "MS1002"), "Fax"));
            WaitForAlert("The script MS1002 has been faxed to King Street Pharmacy");
            Assert.Equal(2, Stored("MS1002").PrintCount);
        }

        [Fact]
        public void MultiPharmacySeriesIsPrintedRemotely()
        {
            var tab = OatTab("Chen, Ava", out _, store => store.Scripts.Where(s => s.SeriesId == 2).ToList().ForEach(s => s.IsSigned = true));
            Answer("Remote Print As A Multi-Pharmacy Script");
            Tap(Button(Open<MethadoneScriptPage>(tab, "MS1009"), "Print"));
            WaitForAlert("The multi pharmacy script MS1009 and all related scripts have been printed remotely");
            Assert.All(WebApiServer.Store.Scripts.Where(s => s.SeriesId == 2), s => Assert.Equal(1, s.PrintCount));
        }

        [Fact]
        public void MethadoneScriptIsCancelledWithItsCarryAndInStockDoses()
        {
            var tab = OatTab("Adams, Olivia", out _);
            var cancel = OpenCancel(tab, "MS1002", out var page);
            Assert.True(cancel.IsCarryDoseVisible && cancel.IsInStockDoseVisible);
            cancel.Comments = "Moved away";
            Answer("Yes");
            Tap(Button(page, "Cancel"));
            WaitUntil(() => Stored("MS1002").IsCancelled, "the cancellation");
            Assert.Equal("Patient request: Moved away", Stored("MS1002").CancellationReason);
            Assert.NotNull(Stored("MS1002").InStockCancelType);
        }

        [Fact]
        public void SuboxoneScriptIsCancelledUnlessTheConfirmationIsRefused()
        {
            var tab = OatTab("Baker, Liam", out _);
            var cancel = OpenCancel(tab, "SB1005", out var page);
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
            var tab = OatTab("Adams, Olivia", out var tabPage);
            var form = OpenCreate<CreateMethadoneScriptPage>(tab, tabPage);
            Assert.Contains("The monitor days have been prefilled", form.Messages);
            Assert.True(form.ShowAutoSignString);
            form.DrugType = "Kadian";
            form.DailyDose1 = 70;
            Assert.Equal("70 mg daily = 1 x 50 mg + 1 x 20 mg capsule(s)", form.AutoGeneratedDispenseInstructions);

            Tap(Button(Top, "Change"));
            var pharmacies = (PharmacySelectionPageViewModel)WaitFor<PharmacySelectionPage>().BindingContext;
            pharmacies.SelectPharmacyCommand.Execute(pharmacies.MatchingPharmacies.First(p => p.Name == "Bloor West Pharmacy"));
            WaitUntil(() => form.Pharmacy.Name == "Bloor West Pharmacy" && form.SaveCommand.CanExecute(), "the chosen pharmacy");

            int before = WebApiServer.Store.Scripts.Count;
            Answer("Yes");
            Tap(WaitFor<CreateMethadoneScriptPage>(), "Save");
            var created = WaitFor(() => WebApiServer.Store.Scripts.Skip(before).FirstOrDefault(), "the new script");
            WaitForAlert("affect the Daily Dose");
            Assert.True(created.IsSigned);
            Assert.Equal(4, created.PharmacyId);
            Assert.Equal(form.AutoGeneratedDispenseInstructions, created.DispenseInstructions);
            Row(tab, created.ScriptKey);
        }

        [Fact]
        public void SuboxoneScriptIsCreatedWithADrawnSignature()
        {
            var tab = OatTab("Brown, Emma", out var tabPage);
            var form = OpenCreate<CreateSuboxoneScriptPage>(tab, tabPage);
            Assert.Equal("Dose 1: 8 mg = 1 x 8 mg tablet(s); Dose 2: 4 mg = 2 x 2 mg tablet(s)", form.AutoGeneratedDispenseInstructions);

            Tap(Button(Top, "Sign"));
            var signature = WaitFor<SignaturePage>();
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
            var tab = OatTab("Adams, Olivia", out var tabPage);
            var form = OpenCreate<CreateMethadoneScriptPage>(tab, tabPage);
            int before = WebApiServer.Store.Scripts.Count;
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
            var tab = OatTab("Adams, Olivia", out var tabPage);
            var form = OpenCreate<CreateMethadoneScriptPage>(tab, tabPage);
            form.DrugType = "Kadian";
            form.DailyDose1 = 65;
            Assert.False(form.AreAutoGeneratedDispenseInstructionsValid);
            Assert.Equal("Could not automatically generate dispense instructions.", form.AutoGeneratedDispenseInstructions);
            Answer("Yes");
            Tap(Top, "Cancel");

            form = OpenCreate<CreateSuboxoneScriptPage>(tab, tabPage);
            form.DailyDose1 = 1.25M;
            Assert.Equal("Could not automatically generate dispense instructions.", form.AutoGeneratedDispenseInstructions);
        }

        [Fact]
        public void ServerErrorShowsItsAlert()
        {
            var tab = OatTab("Brown, Emma", out var tabPage);
            var form = OpenCreate<CreateSuboxoneScriptPage>(tab, tabPage);
            form.DailyDose1 = 0;
            Tap(Top, "Save");
            WaitForAlert("Each dose must be more than 0 mg");
            Assert.IsType<CreateSuboxoneScriptPage>(Top);
        }
    }
}
