using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// The main page: patient search, the day sheet and the scripts waiting for a signature.
    /// </summary>
    public class MainPageViewModel : BaseViewModel
    {
        private readonly IPatientService _patientService;
        private readonly IProviderService _providerService;
        private readonly IClinicService _clinicService;
        private readonly IUserService _userService;

        private PatientSearchFilter _selectedPatientFilter;
        private string _patientSearchFilterPlaceholder;
        private string _patientSearchFilterValue = string.Empty;
        private ProviderModel _selectedProvider;
        private UserClinicModel _selectedClinic;
        private bool _showActivePatients = true;
        private bool _isRefreshing;
        private string _numberOfRecordsLabel;
        private int _patientCount;

        public ObservableCollection<PatientModel> Patients { get; } = new ObservableCollection<PatientModel>();
        public ObservableCollection<ProviderModel> Providers { get; } = new ObservableCollection<ProviderModel>();
        public ObservableCollection<UserClinicModel> Clinics { get; } = new ObservableCollection<UserClinicModel>();

        public List<PatientSearchFilter> SelectSearchFilterList { get; } = new List<PatientSearchFilter>
        {
            new PatientSearchFilter { FilterType = PatientSearchFilterTypes.PatientName, FilterDisplayName = "Patient Name" },
            new PatientSearchFilter { FilterType = PatientSearchFilterTypes.HealthNumber, FilterDisplayName = "Health Number" },
            new PatientSearchFilter { FilterType = PatientSearchFilterTypes.RecordNumber, FilterDisplayName = "Record Number" },
            new PatientSearchFilter { FilterType = PatientSearchFilterTypes.PhoneNumber, FilterDisplayName = "Phone Number" }
        };

        public PatientSearchFilter SelectedPatientFilter
        {
            get => _selectedPatientFilter;
            set => SetProperty(ref _selectedPatientFilter, value, () => PatientSearchFilterPlaceholder = "Search by " + value?.FilterDisplayName);
        }

        public string PatientSearchFilterPlaceholder
        {
            get => _patientSearchFilterPlaceholder;
            set => SetProperty(ref _patientSearchFilterPlaceholder, value);
        }

        public string PatientSearchFilterValue
        {
            get => _patientSearchFilterValue;
            set => SetProperty(ref _patientSearchFilterValue, value ?? string.Empty);
        }

        public ProviderModel SelectedProvider
        {
            get => _selectedProvider;
            set => SetProperty(ref _selectedProvider, value);
        }

        public UserClinicModel SelectedClinic
        {
            get => _selectedClinic;
            set => SetProperty(ref _selectedClinic, value);
        }

        public bool ShowActivePatients
        {
            get => _showActivePatients;
            set => SetProperty(ref _showActivePatients, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string NumberOfRecordsLabel
        {
            get => _numberOfRecordsLabel;
            set => SetProperty(ref _numberOfRecordsLabel, value);
        }

        /// <summary>
        /// The signed-in user; the page reads its permissions.
        /// </summary>
        public UserModel User { get; private set; }

        /// <summary>
        /// Set by the page; applies the user's permissions to it once the user is loaded.
        /// </summary>
        public Func<bool> ApplyPermissions { get; set; }

        public DelegateCommand SearchPatientCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand LoadMorePatientsCommand { get; }
        public DelegateCommand ShowSettingsCommand { get; }
        public DelegateCommand<PatientModel> ShowPatientCommand { get; }
        public DelegateCommand<AppointmentModel> ShowAppointmentPatientCommand { get; }
        public DelegateCommand<UnsignedScriptModel> ShowScriptCommand { get; }

        public MainPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger,
            IPatientService patientService, IProviderService providerService, IClinicService clinicService, IUserService userService)
            : base(navigationService, dialogService, activityLogger)
        {
            _patientService = patientService;
            _providerService = providerService;
            _clinicService = clinicService;
            _userService = userService;

            SelectedPatientFilter = SelectSearchFilterList[0];
            SearchPatientCommand = new DelegateCommand(async () => await SearchPatients(), () => true);
            RefreshCommand = new DelegateCommand(async () => await SearchPatients(), () => true);
            LoadMorePatientsCommand = new DelegateCommand(async () => await LoadMorePatients(), () => true);
            ShowSettingsCommand = new DelegateCommand(ShowSettings, () => true);
            ShowPatientCommand = new DelegateCommand<PatientModel>(ShowPatient, patient => patient != null);
            ShowAppointmentPatientCommand = new DelegateCommand<AppointmentModel>(appointment => { }, appointment => false);
            ShowScriptCommand = new DelegateCommand<UnsignedScriptModel>(script => { }, script => false);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                User = await _userService.GetLoggedInUser();
                ApplyPermissions?.Invoke();

                Providers.Add(new ProviderModel { FirstName = "All", LastName = "Providers" });
                Providers.AddRange(await _providerService.GetProviders());
                SelectedProvider = Providers[0];

                Clinics.Add(new UserClinicModel { ClinicName = "All Clinics" });
                Clinics.AddRange(await _clinicService.GetClinics());
                SelectedClinic = Clinics[0];
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }

            await SearchPatients();
        }

        /// <summary>
        /// Starts a new search from the first record.
        /// </summary>
        private async Task SearchPatients()
        {
            Patients.Clear();
            _patientCount = 0;
            await LoadPatients(0);
            IsRefreshing = false;
        }

        private async Task LoadMorePatients()
        {
            if (!IsBusy && Patients.Count < _patientCount)
            {
                await LoadPatients(Patients.Count);
            }
        }

        private async Task LoadPatients(int from)
        {
            if (SelectedProvider == null || SelectedClinic == null)
            {
                return;
            }

            try
            {
                IsBusy = true;
                var criteria = new PatientSearchCriteria
                {
                    SearchFilter = new PatientSearchFilter { FilterType = SelectedPatientFilter.FilterType, FilterValue = PatientSearchFilterValue },
                    Provider = SelectedProvider,
                    Clinic = SelectedClinic,
                    From = from
                };
                var result = await _patientService.GetPatients(criteria, ShowActivePatients);
                _patientCount = result.PatientCount;
                Patients.AddRange(result.ListOfPatients);
                NumberOfRecordsLabel = string.Format("{0} of {1} patients", Patients.Count, _patientCount);
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void ShowSettings()
        {
            await _navigationService.NavigateAsync("Settings", new NavigationParameters { { SettingsPageViewModel.ModalParamName, false } });
        }

        private async void ShowPatient(PatientModel patient)
        {
            await _navigationService.NavigateAsync("PatientWorkspace", new NavigationParameters { { "model", patient } });
        }
    }
}
