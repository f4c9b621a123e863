/*
 * Shared base page model for creating a script for one patient. It holds the chosen clinic,
 * provider and pharmacy, the lists they are picked from, and a signature image, and it exposes
 * save, cancel, sign and pharmacy-picking commands. Initialization runs only when the navigation
 * parameters carry a patient. It then loads the logged-in user and calls the subclass's Prefill
 * while IsBusy is held true. The signature-related flags all come from comparing the provider's Id
 * with that user's Id, so a change to the provider or the signature re-raises all three together.
 * Subclasses supply Save and Prefill, and IsBusy gates the save, cancel and pharmacy commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Prism.Events;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public abstract class CreateScriptPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Navigation parameter keys. Only the patient key is read in this class; the pharmacy and
        /// signature keys are not read here.
        /// </summary>
        public const string PharmacyParamName = "pharmacy";
        public const string PatientModelParamName = "patient";
        public const string SignatureParamName = "signature";

        private PatientModel _patient;

        public PatientModel Patient
        {
            get { return _patient; }
            set { SetProperty(ref _patient, value); }
        }

        public ObservableCollection<ScriptClinicModel> Clinics { get; } =
            new ObservableCollection<ScriptClinicModel>();

        private ScriptClinicModel _clinic;

        public ScriptClinicModel Clinic
        {
            get { return _clinic; }
            set { SetProperty(ref _clinic, value); }
        }

        public ObservableCollection<ScriptProviderModel> Providers { get; } =
            new ObservableCollection<ScriptProviderModel>();

        private ScriptProviderModel _provider;

        public ScriptProviderModel Provider
        {
            get { return _provider; }
            // Changing the provider can switch signing on or off, so OnProviderChanged refreshes
            // the derived flags and the sign command's availability.
            set { SetProperty(ref _provider, value, OnProviderChanged); }
        }

        public ObservableCollection<ScriptPharmacyModel> Pharmacies { get; } =
            new ObservableCollection<ScriptPharmacyModel>();

        private ScriptPharmacyModel _pharmacy;

        public ScriptPharmacyModel Pharmacy
        {
            get { return _pharmacy; }
            set { SetProperty(ref _pharmacy, value); }
        }

        /// <summary>
        /// Starts as an empty array rather than null, so the Length checks in ShowSignature and
        /// ShowAutoSignString work before anything is assigned. An empty array means no signature
        /// has been captured.
        /// </summary>
        private byte[] _signature = new byte[0];

        public byte[] Signature
        {
            get { return _signature; }
            set
            {
                SetProperty(ref _signature, value,
                    () =>
                    {
                        RaiseAllSignaturePropertiesChanged();
                    });
            }
        }

        private bool _canAutoSign;

        /// <summary>
        /// Signing is offered only when the selected provider is the logged-in user. Until LoadData
        /// has set _userModel this is false. Example: provider Id 7 with user Id 7 gives true;
        /// provider Id 8 gives false.
        /// </summary>
        public bool IsSignAvailable => Provider != null && _userModel != null && Provider.Id == _userModel.Id;

        protected readonly IScriptService _scriptService;
        protected readonly IUserService _userService;
        protected readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// True only when signing is allowed and at least one signature byte exists.
        /// </summary>
        public bool ShowSignature => IsSignAvailable && Signature.Length > 0;

        public bool CanAutoSign
        {
            get { return _canAutoSign; }
            set
            {
                // Only ShowAutoSignString depends on this flag, so it is the only property
                // re-raised.
                SetProperty(ref _canAutoSign, value,
                    () => { RaisePropertyChanged(nameof(ShowAutoSignString)); });
            }
        }

        /// <summary>
        /// Never true at the same time as ShowSignature, because one requires an empty signature
        /// and the other a non-empty one. The auto-sign notice needs signing allowed, auto-sign on
        /// and no captured signature.
        /// </summary>
        public bool ShowAutoSignString => IsSignAvailable && CanAutoSign && Signature.Length == 0;

        public string AutoSignString => "This script will be auto-signed.";

        private UserModel _userModel;

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand PickPharmacyCommand { get; private set; }

        public DelegateCommand SignCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public CreateScriptPageViewModel(INavigationService navigationService, IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService, IUserService userService, IEventAggregator eventAggregator
        )
            : base(navigationService, dialogService, activityLogger)
        {
            _scriptService = scriptService;
            _userService = userService;
            _eventAggregator = eventAggregator;

            // Save, Cancel and PickPharmacy check IsBusy in CanExecute and are refreshed in
            // OnIsBusyChanged. Sign depends only on the provider and user.
            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
            SignCommand = new DelegateCommand(Sign, CanSign);
            PickPharmacyCommand = new DelegateCommand(PickPharmacy, CanPickPharmacy);
        }

        /// <summary>
        /// Without a patient parameter nothing loads, and _userModel stays null, so IsSignAvailable
        /// stays false.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(PatientModelParamName))
            {
                Patient = parameters.GetValue<PatientModel>(PatientModelParamName);

                await LoadData();
            }
        }

        protected async Task LoadData()
        {
            try
            {
                // Setting IsBusy before the awaits disables Save, Cancel and PickPharmacy until
                // both the user load and Prefill finish. The finally block clears it even if
                // either call throws, and the exception still reaches InitializeAsync.
                IsBusy = true;
                _userModel = await _userService.GetLoggedInUser();
                await Prefill();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Implemented by subclasses. It runs after the logged-in user has been set and while
        /// IsBusy is true.
        /// </summary>
        protected abstract Task Prefill();

        private bool CanSave()
        {
            return !IsBusy;
        }

        protected abstract void Save();

        protected async Task GoBack(bool refresh)
        {
            // The reload flag tells the previous page whether to refresh. Cancel passes false.
            var parameters = new NavigationParameters
            {
                {"reload", refresh}
            };
            await _navigationService.GoBackAsync(parameters);
        }

        /// <summary>
        /// SignCommand is not refreshed here because CanSign does not read IsBusy.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            SaveCommand.RaiseCanExecuteChanged();
            PickPharmacyCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        protected async void PickPharmacy()
        {
            // Hands the Pharmacies collection itself to the picker page. IsBusy stays true for 500
            // ms after navigation returns, so the IsBusy-gated commands remain disabled during
            // that time.
            IsBusy = true;
            var parameters = new NavigationParameters
            {
                { "Pharmacies", Pharmacies }
            };

            await _navigationService.NavigateAsync("Navigation/PickPharmacy", parameters);
            await Task.Delay(500);
            IsBusy = false;
        }

        protected bool CanPickPharmacy()
        {
            return !IsBusy;
        }

        private async void Sign()
        {
            await _navigationService.NavigateAsync("Navigation/Signature");
        }

        /// <summary>
        /// SignCommand is re-evaluated from OnProviderChanged; signature changes alone do not
        /// refresh it.
        /// </summary>
        protected bool CanSign()
        {
            return IsSignAvailable;
        }

        private void OnProviderChanged()
        {
            RaiseAllSignaturePropertiesChanged();
            SignCommand.RaiseCanExecuteChanged();
        }

        private async void Cancel()
        {
            // Answering "No" leaves the page untouched. "Yes" goes back without asking the
            // previous page to reload.
            bool shouldCancel = await _dialogService.DisplayAlertAsync(
                "Dismiss script",
                "Are you sure you want to discard your changes?",
                "Yes",
                "No");

            if (shouldCancel)
            {
                await GoBack(false);
            }
        }

        private bool CanCancel()
        {
            return !IsBusy;
        }

        /// <summary>
        /// All three properties derive from Provider, _userModel and Signature, so they are raised
        /// together whenever one of those inputs changes.
        /// </summary>
        private void RaiseAllSignaturePropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsSignAvailable));
            RaisePropertyChanged(nameof(ShowSignature));
            RaisePropertyChanged(nameof(ShowAutoSignString));
        }
    }
}
