/*
 * Adds general-script specifics to a shared script page: a free-text Comments body, loading from
 * an existing script, and a quick-med picker. InitializeAsync stores any existing script before
 * the base initialization runs. The overridden Prefill fills providers, clinics and pharmacies,
 * choosing defaults from that script or from the service's prefill ids. On back navigation,
 * OnNavigatedTo takes a returned pharmacy, quick-med comments or signature. Save does not create
 * the script; it builds a create model and passes it to the auto-detected medication confirmation
 * page.
 */
#region

using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

#endregion

namespace SelleLio.ViewModels
{
    public class CreateGeneralScriptPageViewModel : CreateScriptPageViewModel
    {
        /// <summary>
        /// Used both to receive an existing GeneralScriptModel and, in Save, to send the new
        /// GeneralScriptCreateModel onward, so the value's type depends on direction.
        /// </summary>
        public const string ExistingScriptParamName = "script";
        /// <summary>
        /// When a navigation to this page carries this key, the page navigates back as well.
        /// </summary>
        public const string ScriptCreated = "created";
        /// <summary>
        /// Key of the QuickMedModel returned by the quick-meds page; its Comments replace the
        /// current text.
        /// </summary>
        public const string QuickMedParamName = "quickmed";

        #region Fields
        private bool _isEditable;
        private string _comments = string.Empty;

        #endregion

        #region Properties

        public bool IsEditable
        {
            get => _isEditable;
            set => SetProperty(ref _isEditable, value);
        }

        public string Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        private GeneralScriptModel ExistingScript { get; set; }

        public System.Func<string, bool> InsertExistingScriptText { get; set; }

        #endregion

        #region Commands

        public DelegateCommand GetQuickMedCommand { get; private set; }

        #endregion

        #region Constructor

        public CreateGeneralScriptPageViewModel(INavigationService navigationService, 
            IPageDialogService dialogService,
            IActivityLogger activityLogger, 
            IScriptService scriptService, 
            IUserService userService, 
            IEventAggregator eventAggregator) 
            : base(navigationService, dialogService, activityLogger, scriptService, userService, eventAggregator)
        {
            // Initializecommands
            GetQuickMedCommand = new DelegateCommand(GetQuickMed);
        }

        #endregion

        #region Public methods

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(ExistingScriptParamName))
            {
                ExistingScript = parameters.GetValue<GeneralScriptModel>(ExistingScriptParamName);
            }

            // ExistingScript is stored before this call, so a prefill run during base
            // initialization already sees it.
            await base.InitializeAsync(parameters);

            IsEditable = true;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(ScriptCreated))
            {
                // Execution continues past this call, so the back-navigation handling below still
                // runs.
                await GoBack(true);
            }

            var mode = parameters.GetNavigationMode();
            // Returned values are read only when coming back from another page, not on first
            // arrival.
            if (mode == NavigationMode.Back)
            {
                if (parameters.ContainsKey(PharmacyParamName))
                {
                    Pharmacy = parameters.GetValue<ScriptPharmacyModel>(PharmacyParamName);
                }

                if (parameters.ContainsKey(QuickMedParamName))
                {
                    QuickMedModel quickMedModel = parameters.GetValue<QuickMedModel>(QuickMedParamName);
                    Comments = quickMedModel.Comments;
                }
                if (parameters.ContainsKey(SignatureParamName))
                {
                    Signature = parameters.GetValue<byte[]>(SignatureParamName);
                }
            }

            IsEditable = true;
        }

        #endregion

        #region Prefill

        protected override async Task Prefill()
        {
            GeneralScriptPrefillModel prefillModel = await _scriptService.GetGeneralScriptPrefillInfo(Patient);

            await DoPrefill(prefillModel);
        }

        /// <summary>
        /// Each [0] fallback throws when its list is empty.
        /// </summary>
        protected async Task DoPrefill(ScriptPrefillModel prefillModel)
        {
            Providers.AddRange(prefillModel.Providers);
            Clinics.AddRange(prefillModel.Clinics);
            Pharmacies.AddRange(prefillModel.Pharmacies);
            CanAutoSign = prefillModel.CanAutoSign;

            // An existing script's provider, clinic and pharmacy ids take priority over the
            // prefill defaults; SingleOrDefault also throws if two entries share an id.
            if (ExistingScript != null)
            {
                Provider = Providers.SingleOrDefault(p => p.Id == ExistingScript.Provider.Id)
                           ?? Providers[0];

                Clinic = Clinics.SingleOrDefault(c => c.Id == ExistingScript.Clinic.Id)
                         ?? Clinics[0];

                Pharmacy = Pharmacies.SingleOrDefault(p => p.Id == ExistingScript.Pharmacy.Id)
                           ?? Pharmacies[0];

                // Comment-based scripts carry their own text; for others the text is fetched from
                // the service by patient and script id.
                if (ExistingScript.IsCommentBased)
                {
                    Comments = ExistingScript.Comments;
                }
                else
                {
                    Comments = await _scriptService.GetMedicationDescriptionForScript(Patient.Id, ExistingScript.Id);
                }
            }
            else
            {
                Provider = Providers.SingleOrDefault(p => p.Id == prefillModel.ProviderId)
                           ?? Providers[0];

                Clinic = Clinics.SingleOrDefault(c => c.Id == prefillModel.ClinicId)
                         ?? Clinics[0];

                Pharmacy = Pharmacies.SingleOrDefault(p => p.Id == prefillModel.PharmacyId)
                           ?? Pharmacies[0];
            }
        }

        #endregion

        #region Save

        private GeneralScriptCreateModel CreateModel()
        {
            return new GeneralScriptCreateModel();
        }

        private void PopulateModel(GeneralScriptCreateModel model)
        {
            model.Comments = Comments;
            model.PatientId = Patient.Id;
            model.ProviderId = Provider.Id;
            model.ClinicId = Clinic.Id;
            model.PharmacyId = Pharmacy.Id;

            // A null or empty signature leaves model.Signature at its default.
            if ((Signature != null) && (Signature.Length > 0))
            {
                model.Signature = Signature;
            }
        }

        protected override async void Save()
        {
            try
            {
                IsBusy = true;

                GeneralScriptCreateModel model = CreateModel();
                PopulateModel(model);

                var navigationParameters = new NavigationParameters();
                // The model goes out unsaved under the "script" key; the confirmation page
                // receives it there.
                navigationParameters.Add(ExistingScriptParamName, model);
                await _navigationService.NavigateAsync("Navigation/ConfirmAutoDetectedMeds",
                    navigationParameters, true, true);

                // Wait for the navigation animations to finish
                await Task.Delay(500);
            }
            finally
            {
                // IsBusy is cleared even when building the model or navigating throws.
                IsBusy = false;
            }
        }
        #endregion

        #region Quick Med

        private async void GetQuickMed()
        {
            IsBusy = true;

            // The chosen quick med comes back through OnNavigatedTo under QuickMedParamName.
            await _navigationService.NavigateAsync("Navigation/QuickMeds",
                null, true, true);

            // Wait for the navigation animations to finish
            await Task.Delay(500);

            IsBusy = false;
        }


        #endregion
    }
}
