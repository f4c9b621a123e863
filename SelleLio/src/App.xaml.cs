/*
 * Sets up the Prism application and applies a lifecycle-driven inactivity logout. One chain of
 * static services (API client, user service, auth service, photo cache) is built once and
 * registered as container instances, so pages and the logout path share the same objects. Pages
 * are mapped to navigation keys, and startup migrates stored accounts before opening Login. Sleep
 * records a timestamp and stops the inactivity timer. Resume restarts the timer and calls
 * GoToBegining if the sleep outlasted Settings.InactivityTime; the timer does the same when
 * LastActivityTime grows stale.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism;
using Prism.Ioc;
using Prism.Unity;

using SelleLio.APIClient;
using SelleLio.Views;
using SelleLio.Services;
using SelleLio.DependencyServices;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.ViewModels;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SelleLio
{
	public partial class App : Prism.Unity.PrismApplication
    {
        public const string AppName = "com.example.SelleLio";

        /// <summary>
        /// Static initializers run in textual order, so ApiClient must stay above UserService and
        /// AuthService, which receive it in their constructors.
        /// </summary>
        private static readonly IPvWebApiClient ApiClient = new PvWebApiClient();
        private static readonly IPhotoCache PhotoCache = DependencyService.Get<IPhotoCache>();
        private static readonly IUserService UserService = new UserService(ApiClient);
        private static readonly IAuthenticationService AuthService = new AuthenticationService(ApiClient, UserService, PhotoCache);

        public enum Theme
        {
            Unspecified = 0,
            Light = 1,
            Dark = 2
        }

        /// <summary>
        /// The `as` cast yields null when Current is not an App, so callers of Instance depend on
        /// this class being the running application.
        /// </summary>
        public static App Instance => Current as App;

        /// <summary>
        /// StartInactivityTimer resets this to now, and the timer callback measures idle minutes
        /// from it.
        /// </summary>
        public DateTime LastActivityTime { get; set; }

        public App() { }

        public App(IPlatformInitializer initializer = null) : base(initializer) { }

        /// <summary>
        /// The names given to RegisterForNavigation must match the strings passed to NavigateAsync,
        /// such as "Login" in OnInitialized.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registering the existing static objects makes resolved dependencies the same
            // instances that GoToBegining uses through AuthService.
            containerRegistry.RegisterInstance(ApiClient);
            containerRegistry.RegisterInstance(UserService);
            containerRegistry.RegisterInstance(AuthService);
            containerRegistry.RegisterInstance(PhotoCache);
            // These singletons are created by the container on first resolve and reused
            // afterwards.
            containerRegistry.RegisterSingleton<IActivityLogger, ActivityLogger>();
            containerRegistry.RegisterSingleton<IScriptService, ScriptService>();
            containerRegistry.RegisterSingleton<INoteService, NoteService>();
            containerRegistry.RegisterSingleton<IPatientService, PatientService>();
            containerRegistry.RegisterSingleton<IAppointmentService, AppointmentService>();
            containerRegistry.RegisterSingleton<IDaysheetService, DaysheetService>();
            containerRegistry.RegisterSingleton<IProviderService, ProviderService>();
            containerRegistry.RegisterSingleton<IPharmacyService, PharmacyService>();
            containerRegistry.RegisterSingleton<IClinicService, ClinicService>();

            //Register each of the Views for navigation
            containerRegistry.RegisterForNavigation<LoginPage>("Login");
            containerRegistry.RegisterForNavigation<UpdatePage>("UpdatePrompt");
            containerRegistry.RegisterForNavigation<SelfClearingNavigationPage>("Navigation");
            containerRegistry.RegisterForNavigation<MainPage>("Main");
            // The key differs from the type name, so navigation to PatientsPage must use "Index".
            containerRegistry.RegisterForNavigation<PatientsPage>("Index");
            containerRegistry.RegisterForNavigation<PatientWorkspaceNoContentPage>("PatientWorkspaceNoContent");
            containerRegistry.RegisterForNavigation<SettingsPage>("Settings");
            containerRegistry.RegisterForNavigation<MethadoneScriptPage>("MethadoneScriptDetails");
            containerRegistry.RegisterForNavigation<SuboxoneScriptPage>("SuboxoneScriptDetails");
            containerRegistry.RegisterForNavigation<CancelMethadoneScriptPage>("CancelMethadoneScript");
            containerRegistry.RegisterForNavigation<CancelSuboxoneScriptPage>("CancelSuboxoneScript");
            containerRegistry.RegisterForNavigation<CreateGeneralScriptPage>("CreateGeneralScript");
            containerRegistry.RegisterForNavigation<CreateMethadoneScriptPage>("CreateMethadoneScript");
            containerRegistry.RegisterForNavigation<CreateSuboxoneScriptPage>("CreateSuboxoneScript");
            containerRegistry.RegisterForNavigation<CommentBasedScriptPage>("CommentBasedDetails");
            containerRegistry.RegisterForNavigation<MedicationBasedScriptPage>("MedicationBasedDetails");
            containerRegistry.RegisterForNavigation<ConfirmAutoDetectedMedsPage>("ConfirmAutoDetectedMeds");
            containerRegistry.RegisterForNavigation<QuickMedsPage>("QuickMeds");
            containerRegistry.RegisterForNavigation<PharmacySelectionPage>("PickPharmacy");
            containerRegistry.RegisterForNavigation<SignaturePage>("Signature");
            containerRegistry.RegisterForNavigation<SignAndSavePage>("SignAndSave");
            containerRegistry.RegisterForNavigation<EditMedicationCommentPage>("EditMedicationComment");
            containerRegistry.RegisterForNavigation<HTMLNotePage>("ViewHTMLNote");
            containerRegistry.RegisterForNavigation<QuickTextPage>("QuickText");
            containerRegistry.RegisterForNavigation<CreateTextNotePage>("CreateTextNote");
            containerRegistry.RegisterForNavigation<PatientWorkspacePage>("PatientWorkspace");
            containerRegistry.RegisterForNavigation<SignMethadoneScriptPage>("SignMethadoneScript");
            containerRegistry.RegisterForNavigation<SignSuboxoneScriptPage>("SignSuboxoneScript");
            containerRegistry.RegisterForNavigation<SignGeneralScriptPage>("SignGeneralScript");
            containerRegistry.RegisterForNavigation<SignCommentBasedScriptPage>("SignCommentBasedScript");
            containerRegistry.RegisterForNavigation<SignCannabinoidScriptPage>("SignCannabinoidScript");
            containerRegistry.RegisterForNavigation<CreateAppointmentPage>("CreateAppointment");
        }

        protected override async void OnInitialized()
		{
            InitializeComponent();

            // Accounts saved under AppName are read first, then handed to the migration below with
            // a second service identifier.
            var accounts = AccountStore.Create().FindAccountsForService(AppName);

            // Awaited so the migration finishes before the login page is shown.
            await SecureStorageAccountStore.MigrateAllAccountsAsync("com.syrilio.SelleLio", accounts);

            await NavigationService.NavigateAsync("Login");
        }

		protected override void OnStart()
		{
			// Handle when your app starts
			base.OnStart();
			// Starts App Center analytics and crash reporting with the per-platform secrets in the
			// connection string.
			AppCenter.Start("ios={ios-app-secret};android={android-app-secret};", typeof(Analytics), typeof(Crashes));

			SetTheme();
		}

		protected override async void OnSleep()
		{
            // Runs before anything else so the top modal page's unsaved view-model state is
            // captured while the page is still on the stack.
            SaveState();

            // Writing the timestamp to Properties and saving lets OnResume measure the sleep
            // length.
            Instance.Properties[SleepDateTimePropertyName] = DateTime.Now;
            await Instance.SavePropertiesAsync();
            // The timer is not running during sleep; the stored timestamp covers that period
            // instead.
            StopInactivityTimer();
            base.OnSleep();
		}

        const string SleepDateTimePropertyName = "SleepDateTime";

        /// <summary>
        /// Removing the key makes the next OnResume skip the timeout check, and saving happens only
        /// when the key was present.
        /// </summary>
        public async Task ResetSleepDateTime() 
        {
            if (Instance.Properties.ContainsKey(SleepDateTimePropertyName)) {
                Instance.Properties.Remove(SleepDateTimePropertyName);
                await Instance.SavePropertiesAsync();
            }
        }

		protected override async void OnResume()
		{
            base.OnResume();
            SetTheme();
            StartInactivityTimer();

            if (Instance.Properties.TryGetValue(SleepDateTimePropertyName, out var sleepDateTime)) {
                // With InactivityTime 15, a 20-minute sleep gives 20 > 15 and logs out, while
                // exactly 15 minutes does not.
                if ((DateTime.Now - (DateTime)sleepDateTime).TotalMinutes > Settings.InactivityTime) await GoToBegining();
            }
		}

        /// <summary>
        /// Null means no timer is running, and the guard in StartInactivityTimer keeps it to one
        /// timer at a time.
        /// </summary>
        SelleLio.Custom.Timer timer = null;
        public void StartInactivityTimer()
        {
            if (timer != null) return;

            LastActivityTime = DateTime.Now;

            // The interval converts minutes to milliseconds, so 15 gives 15*60*1000 = 900000. The
            // callback logs out only if LastActivityTime is older than the limit.
            timer = new SelleLio.Custom.Timer(Settings.InactivityTime * 60 * 1000, async () =>
            {
                if ((DateTime.Now - Instance.LastActivityTime).TotalMinutes > Settings.InactivityTime) await GoToBegining();
            });
            timer.Start();
        }
        public void StopInactivityTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        /// <summary>
        /// The timer is stopped first so it cannot trigger a second logout while this one runs.
        /// State is saved before navigation because the leading "/" in "/Login" resets Prism's
        /// navigation stack, which removes the modal pages.
        /// </summary>
        protected async Task GoToBegining()
        {
            StopInactivityTimer();
            await AuthService.LogOut();
            DependencyService.Get<IDismissKeyboard>().DismissKeyboard();
            SaveState();
            await NavigationService.NavigateAsync("/Login");
            return;
        }


        /// <summary>
        /// Only the topmost modal page is examined, and only when it is a NavigationPage whose
        /// current page's BindingContext is a dirty IPersistentViewModel. Its State is stored under
        /// its PersistenceKey, and nothing happens when the modal stack is empty.
        /// </summary>
        void SaveState()
        {
            var modalPages = MainPage.Navigation.ModalStack;
            if (modalPages.Count > 0) {
                var currentModalPage = modalPages[modalPages.Count - 1];
                var vm = (currentModalPage as NavigationPage)?.CurrentPage?.BindingContext;
            
                if (vm is IPersistentViewModel persisted && persisted.IsDirty) {
                    Instance.Properties[persisted.PersistenceKey] = persisted.State;
                    Instance.SavePropertiesAsync();
                }
            }
        }

        /// <summary>
        /// Clearing first stops theme dictionaries from piling up across resumes, but it also drops
        /// any other merged dictionary. Any requested theme other than Dark, including an
        /// unspecified one, gets LightTheme.
        /// </summary>
        void SetTheme() {
            var currentTheme = Current.RequestedTheme;
            var mergedDictionaries = Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null) {
                mergedDictionaries.Clear();
                if (currentTheme == OSAppTheme.Dark) mergedDictionaries.Add(new DarkTheme());
                else mergedDictionaries.Add(new LightTheme());
            }
        }

    }
}
