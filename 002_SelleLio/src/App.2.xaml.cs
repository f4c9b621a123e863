using System.Threading.Tasks;
using SelleLio.Services;
using SelleLio.Services.Interfaces;
using SelleLio.Services.Settings;
using SelleLio.Services.Settings.Interfaces;
using SelleLio.Services.Tasks;
using SelleLio.Services.Tasks.Interfaces;
using SelleLio.Utils;
using SelleLio.ViewModels;
using SelleLio.Views;
using Prism;
using Prism.Ioc;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace SelleLio
{
    public partial class App
    {
        #region ' Constructors '

        /// <summary>
        /// Used when no platform initializer is supplied, so only the registrations in
        /// RegisterTypes apply.
        /// </summary>
        public App() : this(null)
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        #endregion

        #region ' Methods Overrides '

        protected override void OnInitialized()
        {
            // Loads the resources from App.xaml. This must run before the first navigation so the
            // styles and StaticResource keys exist when LoginPage is built.
            InitializeComponent();

            // Starting App Center before navigating lets analytics and crash reporting cover the
            // login page too.
            AppCenter.Start("android=<app-center-secret>;", typeof(Analytics), typeof(Crashes));

            //navigate to the LoginPage
            NavigationService.NavigateAsync($"LoginPage");
        }

        /// <summary>
        /// The names given to RegisterForNavigation must match the strings passed to NavigateAsync,
        /// such as "LoginPage" in OnInitialized.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // Singletons give one shared instance for the life of the app, so any state they hold
            // is seen by every page.
            containerRegistry.RegisterSingleton<IHttpHandler, HttpHandler>();
            containerRegistry.RegisterSingleton<IPopAlertController, PopAlertController>();
            containerRegistry.RegisterSingleton<IDeviceSettings, DeviceSettings>();
            containerRegistry.RegisterSingleton<ICommonDataManager, CommonDataManager>();
            containerRegistry.RegisterSingleton<IMessageManager, MessageManager>();
            containerRegistry.RegisterSingleton<IUpdateHandler, UpdateHandler>();
            containerRegistry.RegisterSingleton<INavigationTrail, NavigationTrail>();
            containerRegistry.RegisterSingleton<IRunInfo, RunInfo>();
            containerRegistry.RegisterSingleton<IFingerprint, FingerprintImplementation>();
            containerRegistry.RegisterSingleton<IEncryptionUtility, EncryptionUtility>();
            containerRegistry.RegisterSingleton<ILogger, Logger>();

            //Register each of the Views for navigation
            containerRegistry.RegisterForNavigation<LoginPage>("LoginPage");
            containerRegistry.RegisterForNavigation<MenuPage, MenuPageViewModel>("MenuPage");
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>("SettingsPage");
            containerRegistry.RegisterForNavigation<TaskListPage, TaskListPageViewModel>("TaskListPage");
            containerRegistry.RegisterForNavigation<MessagePage, MessagePageViewModel>("MessagePage");
            // Registered without a view model type, so Prism's naming convention decides the
            // binding context for this page.
            containerRegistry.RegisterForNavigation<OpenFILoginPage>("OpenFILoginPage");
            containerRegistry.RegisterForNavigation<LoadSurveyPage, LoadSurveyPageViewModel>("LoadSurveyPage");
            containerRegistry.RegisterForNavigation<SurveyPage, SurveyPageViewModel>("SurveyPage");
            containerRegistry.RegisterForNavigation<GenericMessageViewer, GenericMessageViewerViewModel>("GenericMessageViewer");
            
            // Register Task (XML) handlers
            containerRegistry.Register<ITaskXmlBuilder, TaskXmlBuilderBase>();
            // These are plain registrations, so each resolve gets a new instance and nothing is
            // shared between callers.
            containerRegistry.Register<IMessageXmlParser, MessageXmlParser>();
            containerRegistry.Register<IOpenFiltXmlParser, OpenFiltXmlParser>();
            containerRegistry.Register<IOpenFiltXmlBuilder, OpenFiltXmlBuilder>();
        }
        #endregion
    }
}
