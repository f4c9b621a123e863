/*
 * Covers what follows sign-in: the paged patient search, the tablet layout, the settings page and
 * signing out. SignedIn signs in and waits for the first page of patients. Every test but the
 * tablet one starts from it.
 */
using System.Linq;
using SelleLio.Helpers;
using SelleLio.ViewModels;
using SelleLio.Views;
using WebApi;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class MainPageTests
    {
        /// <summary>
        /// Returns once NumberOfRecordsLabel is set, which these tests take as the first page of
        /// patients having loaded.
        /// </summary>
        static MainPageViewModel SignedIn(out MainPage page)
        {
            SignIn("amorgan");
            page = WaitFor<MainPage>();
            var viewModel = (MainPageViewModel)page.BindingContext;
            WaitUntil(() => viewModel.NumberOfRecordsLabel != null, "the first patients");
            return viewModel;
        }

        [Fact]
        public void SearchFiltersByNameAndLoadsMorePages()
        {
            var viewModel = SignedIn(out var page);
            // The first page holds 20 patients. Loading more must add rows without repeating any
            // id.
            Assert.Equal(20, viewModel.Patients.Count);
            viewModel.LoadMorePatientsCommand.Execute();
            WaitUntil(() => viewModel.Patients.Count > 20, "the second page");
            Assert.Equal(viewModel.Patients.Count, viewModel.Patients.Select(p => p.Id).Distinct().Count());

            // Searching by the first patient's last name must leave only patients whose full name
            // contains it. A name nobody has empties the list.
            var name = viewModel.Patients[0].LastName;
            Type(Find<Entry>(page), name);
            Tap(Button(page, "Search"));
            WaitUntil(() => !viewModel.IsBusy && viewModel.Patients.Count > 0 && viewModel.Patients.All(p => p.FullName.Contains(name)), "the matching patients");

            Type(Find<Entry>(page), "nobody-by-this-name");
            Tap(Button(page, "Search"));
            WaitUntil(() => !viewModel.IsBusy && viewModel.Patients.Count == 0, "no match");
        }

        [Fact]
        public void TabletSignInShowsSearchBesideTheEmptyWorkspace()
        {
            Start();
            // The idiom is set to tablet after Start but before signing in. The layout after login
            // is then a PatientsPage whose Master is the search MainPage, beside the empty
            // workspace page.
            Device.SetIdiom(TargetIdiom.Tablet);
            var login = WaitFor<LoginPage>();
            WaitUntil(() => login.FindByName<Entry>("txtUserName").IsEnabled, "the credential form");
            Type(login.FindByName<Entry>("txtUserName"), "amorgan");
            Type(login.FindByName<Entry>("txtPassword"), "Passw0rd!");
            // Answers the question raised during sign-in before Login is tapped.
            Answer("No");
            Tap(Button(login, "Login"));
            WaitFor<PatientWorkspaceNoContentPage>();
            Assert.IsType<MainPage>(((PatientsPage)Application.Current.MainPage).Master);
        }

        [Fact]
        public void SettingsSaveTheInactivityTime()
        {
            SignedIn(out var page);
            // Tap with a null text opens SettingsPage from the main page.
            Tap(page, null);
            var settings = WaitFor<SettingsPage>();
            var viewModel = (SettingsPageViewModel)settings.BindingContext;
            viewModel.InactivityTime = 7;
            Tap(settings, "Done");
            WaitFor<MainPage>();
            // Done stores the chosen value in Settings.InactivityTime.
            Assert.Equal(7, Settings.InactivityTime);
        }

        [Fact]
        public void SignOutReturnsToLoginAndSigningInAgainWorks()
        {
            SignedIn(out var page);
            Tap(page, null);
            var settings = WaitFor<SettingsPage>();
            // Sign Out asks first, and the queued Yes confirms it. The logout is logged for user
            // 1, and a second sign-in still reaches MainPage.
            Answer("Yes");
            Tap(Button(settings, "Sign Out"));
            WaitFor<LoginPage>();
            Assert.Contains(WebApiServer.Store.ActivityLog, a => a.UserId == 1 && a.Action == "LoggedOut");

            SignIn("amorgan");
            WaitFor<MainPage>();
        }
    }
}
