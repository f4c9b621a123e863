/*
 * Drives the main page's three lists: patients found by a search, the day sheet of appointments,
 * and the queue of unsigned scripts. InitializeAsync loads the user and runs ApplyPermissions. It
 * then fills the provider and clinic pickers, each headed by an "All" entry. Only when the user
 * may view appointments does it copy those entries to the appointment pickers and load the day
 * sheet; it then loads the scripts and runs the first patient search. Patient results come in
 * pages: LoadPatients appends from an offset and records the server's total. Any change to an
 * appointment filter, AppointmentCreatedEvent, check-in and check-out each reload the day sheet,
 * and ScriptSignedEvent reloads the script queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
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
        private readonly IDaysheetService _daysheetService;
        private readonly IAppointmentService _appointmentService;
        private readonly IScriptService _scriptService;

        /// <summary>
        /// The filter the user picked; its setter also rewrites the search box placeholder.
        /// </summary>
        private PatientSearchFilter _selectedPatientFilter;
        private string _patientSearchFilterPlaceholder;
        /// <summary>
        /// Starts empty, and the setter turns null into empty, so the search criteria never carry a
        /// null value.
        /// </summary>
        private string _patientSearchFilterValue = string.Empty;
        private ProviderModel _selectedProvider;
        private UserClinicModel _selectedClinic;
        /// <summary>
        /// Sent with every patient search; true by default.
        /// </summary>
        private bool _showActivePatients = true;
        private bool _isRefreshing;
        private string _numberOfRecordsLabel;
        /// <summary>
        /// The total number of matching patients the server reported for the current search.
        /// SearchPatients resets it to 0, and LoadMorePatients stops once Patients.Count reaches
        /// it.
        /// </summary>
        private int _patientCount;
        /// <summary>
        /// These two fields are written directly in InitializeAsync so that setting them there
        /// skips the LoadAppointments callback in their setters.
        /// </summary>
        private ProviderModel _selectedAppointmentProvider;
        private UserClinicModel _selectedAppointmentClinic;
        /// <summary>
        /// The day sheet opens on today.
        /// </summary>
        private DateTime _date = DateTime.Today;
        /// <summary>
        /// The key into GroupStatuses; the default, All, asks for every status.
        /// </summary>
        private WaitingRoomGroup _appointmentGroup = WaitingRoomGroup.All;
        private bool _isRefreshingAppointments;
        private string _numberOfAppointmentsLabel;
        private bool _isRefreshingScripts;

        /// <summary>
        /// Grows page by page and is cleared only when a new search starts.
        /// </summary>
        public ObservableCollection<PatientModel> Patients { get; } = new ObservableCollection<PatientModel>();
        /// <summary>
        /// Index 0 is the "All Providers" entry that InitializeAsync adds before the server's
        /// providers.
        /// </summary>
        public ObservableCollection<ProviderModel> Providers { get; } = new ObservableCollection<ProviderModel>();
        public ObservableCollection<UserClinicModel> Clinics { get; } = new ObservableCollection<UserClinicModel>();

        public ObservableCollection<AppointmentModel> Appointments { get; } = new ObservableCollection<AppointmentModel>();
        /// <summary>
        /// The appointment pickers get the same entries as the patient pickers, but their
        /// selections are kept apart, so the two views filter on their own.
        /// </summary>
        public ObservableCollection<ProviderModel> AppointmentProviders { get; } = new ObservableCollection<ProviderModel>();
        public ObservableCollection<UserClinicModel> AppointmentClinics { get; } = new ObservableCollection<UserClinicModel>();

        /// <summary>
        /// LoadUnsignedScripts replaces its contents whole; ShowScript searches it for related
        /// scripts.
        /// </summary>
        public ObservableCollection<UnsignedScriptModel> UnsignedScripts { get; } = new ObservableCollection<UnsignedScriptModel>();

        /// <summary>
        /// The appointment groups, in the order of WaitingRoomGroup.
        /// </summary>
        public List<string> AppointmentTypes { get; } = new List<string> { "All", "Uncompleted", "In Facility" };

        /// <summary>
        /// The constructor selects the first entry, so searches start by patient name.
        /// </summary>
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
            // Prism runs the callback only when the value changes; picking "Health Number" sets
            // the placeholder to "Search by Health Number", and null leaves "Search by ".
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
            // Changing the provider does not search again; the next search or refresh command uses
            // it.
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

        /// <summary>
        /// SearchPatients sets this back to false after each load, whether the load succeeded or
        /// failed.
        /// </summary>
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

        public ProviderModel SelectedAppointmentProvider
        {
            get => _selectedAppointmentProvider;
            // Each appointment filter's setter reloads the day sheet when the value actually
            // changes; setting the same value again does nothing.
            set => SetProperty(ref _selectedAppointmentProvider, value, LoadAppointments);
        }

        public UserClinicModel SelectedAppointmentClinic
        {
            get => _selectedAppointmentClinic;
            set => SetProperty(ref _selectedAppointmentClinic, value, LoadAppointments);
        }

        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value, LoadAppointments);
        }

        public WaitingRoomGroup AppointmentGroup
        {
            get => _appointmentGroup;
            set => SetProperty(ref _appointmentGroup, value, LoadAppointments);
        }

        public bool IsRefreshingAppointments
        {
            get => _isRefreshingAppointments;
            set => SetProperty(ref _isRefreshingAppointments, value);
        }

        public string NumberOfAppointmentsLabel
        {
            get => _numberOfAppointmentsLabel;
            set => SetProperty(ref _numberOfAppointmentsLabel, value);
        }

        /// <summary>
        /// True while LoadUnsignedScripts is fetching.
        /// </summary>
        public bool IsRefreshingScripts
        {
            get => _isRefreshingScripts;
            set => SetProperty(ref _isRefreshingScripts, value);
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
        public DelegateCommand RefreshAppointmentsCommand { get; }
        public DelegateCommand<AppointmentModel> DisplayOptionsCommand { get; }
        public DelegateCommand RefreshScriptsCommand { get; }

        public MainPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger,
            IPatientService patientService, IProviderService providerService, IClinicService clinicService, IUserService userService,
            IDaysheetService daysheetService, IAppointmentService appointmentService, IEventAggregator eventAggregator,
            IScriptService scriptService)
            : base(navigationService, dialogService, activityLogger)
        {
            _patientService = patientService;
            _providerService = providerService;
            _clinicService = clinicService;
            _userService = userService;
            _daysheetService = daysheetService;
            _appointmentService = appointmentService;
            _scriptService = scriptService;

            // Setting this through the property also runs the placeholder callback, giving "Search
            // by Patient Name".
            SelectedPatientFilter = SelectSearchFilterList[0];
            // Search and pull-to-refresh both start over from the first record.
            SearchPatientCommand = new DelegateCommand(async () => await SearchPatients(), () => true);
            RefreshCommand = new DelegateCommand(async () => await SearchPatients(), () => true);
            LoadMorePatientsCommand = new DelegateCommand(async () => await LoadMorePatients(), () => true);
            ShowSettingsCommand = new DelegateCommand(ShowSettings, () => true);
            // A null row cannot run the command.
            ShowPatientCommand = new DelegateCommand<PatientModel>(ShowPatient, patient => patient != null);
            ShowAppointmentPatientCommand = new DelegateCommand<AppointmentModel>(ShowAppointmentPatient, appointment => appointment != null);
            // LoadAppointments is async void, so the command, the setters and the event
            // subscription can all use it as a plain action.
            RefreshAppointmentsCommand = new DelegateCommand(LoadAppointments, () => true);
            DisplayOptionsCommand = new DelegateCommand<AppointmentModel>(DisplayOptions, appointment => appointment != null);

            // A new appointment may belong on the day sheet shown.
            eventAggregator.GetEvent<AppointmentCreatedEvent>().Subscribe(LoadAppointments);
            ShowScriptCommand = new DelegateCommand<UnsignedScriptModel>(ShowScript, script => script != null);
            RefreshScriptsCommand = new DelegateCommand(LoadUnsignedScripts, () => true);
            // After a script is signed, the queue is fetched again so that script drops out.
            eventAggregator.GetEvent<ScriptSignedEvent>().Subscribe(LoadUnsignedScripts);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                // LoadMorePatients checks IsBusy, so no more pages are requested while the
                // start-up loading runs.
                IsBusy = true;
                User = await _userService.GetLoggedInUser();
                // Runs right after User is set so the page can read its permissions; when the page
                // has set no delegate, nothing runs.
                ApplyPermissions?.Invoke();

                // A placeholder provider with only its name set heads the list and is selected as
                // the default "all" choice.
                Providers.Add(new ProviderModel { FirstName = "All", LastName = "Providers" });
                Providers.AddRange(await _providerService.GetProviders());
                SelectedProvider = Providers[0];

                Clinics.Add(new UserClinicModel { ClinicName = "All Clinics" });
                Clinics.AddRange(await _clinicService.GetClinics());
                SelectedClinic = Clinics[0];

                // Without this permission the appointment pickers stay empty, so LoadAppointments
                // always returns early.
                if (User.Permissions.CanViewPatientAppointments)
                {
                    AppointmentProviders.AddRange(Providers);
                    AppointmentClinics.AddRange(Clinics);
                    // Both fields are set before LoadAppointments runs, because it returns early
                    // while either one is null.
                    _selectedAppointmentProvider = AppointmentProviders[0];
                    _selectedAppointmentClinic = AppointmentClinics[0];
                    RaisePropertyChanged(nameof(SelectedAppointmentProvider));
                    RaisePropertyChanged(nameof(SelectedAppointmentClinic));
                    LoadAppointments();
                }
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }

            // These run after the try block, so they happen even after a failure. LoadPatients
            // still returns early when the pickers were never set. LoadUnsignedScripts is not
            // awaited.
            LoadUnsignedScripts();
            await SearchPatients();
        }

        /// <summary>
        /// Starts a new search from the first record.
        /// </summary>
        private async Task SearchPatients()
        {
            // Clearing the list and the total first makes LoadPatients start a fresh result set
            // from offset 0.
            Patients.Clear();
            _patientCount = 0;
            await LoadPatients(0);
            IsRefreshing = false;
        }

        private async Task LoadMorePatients()
        {
            // With 50 of 120 patients shown and no load running, the next page is requested from
            // offset 50. Once all 120 are shown, no further request is made.
            if (!IsBusy && Patients.Count < _patientCount)
            {
                await LoadPatients(Patients.Count);
            }
        }

        private async Task LoadPatients(int from)
        {
            // Guards against a search before InitializeAsync has filled the pickers.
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
                // Overwritten on every page, so LoadMorePatients always compares against the
                // latest total.
                _patientCount = result.PatientCount;
                Patients.AddRange(result.ListOfPatients);
                // For example, "50 of 120 patients".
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

        /// <summary>
        /// The statuses each appointment group shows.
        /// </summary>
        private static readonly Dictionary<WaitingRoomGroup, List<AppointmentStatus>> GroupStatuses = new Dictionary<WaitingRoomGroup, List<AppointmentStatus>>
        {
            { WaitingRoomGroup.All, Enum.GetValues(typeof(AppointmentStatus)).Cast<AppointmentStatus>().ToList() },
            { WaitingRoomGroup.Uncompleted, new List<AppointmentStatus> { AppointmentStatus.Scheduled, AppointmentStatus.Waiting, AppointmentStatus.WithStaff, AppointmentStatus.WithProvider } },
            { WaitingRoomGroup.InFacility, new List<AppointmentStatus> { AppointmentStatus.Waiting, AppointmentStatus.WithStaff, AppointmentStatus.WithProvider } }
        };

        /// <summary>
        /// Fetches the day sheet for the selected date, provider, clinic and status group. The list
        /// is replaced only after a successful fetch, so a failed fetch leaves the previous
        /// appointments shown beside the error.
        /// </summary>
        private async void LoadAppointments()
        {
            // The appointment pickers are set only in InitializeAsync, and only for users allowed
            // to view appointments.
            if (SelectedAppointmentProvider == null || SelectedAppointmentClinic == null)
            {
                return;
            }

            try
            {
                IsRefreshingAppointments = true;
                var appointments = await _daysheetService.GetAppointments(new AppointmentsSearchCriteria
                {
                    Date = Date,
                    Provider = SelectedAppointmentProvider,
                    Clinic = SelectedAppointmentClinic,
                    AppointmentStatuses = GroupStatuses[AppointmentGroup]
                });
                Appointments.Clear();
                // Shown in scheduled time order, whatever order the server returns.
                Appointments.AddRange(appointments.OrderBy(a => a.ScheduledDateTime));
                NumberOfAppointmentsLabel = string.Format("{0} appointments", Appointments.Count);
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsRefreshingAppointments = false;
            }
        }

        /// <summary>
        /// These strings are both the action sheet's buttons and the switch cases, so the button
        /// the user taps is matched by its text.
        /// </summary>
        private const string CheckIn = "Check In";
        private const string CheckOut = "Check Out";
        private const string NewAppointment = "New Appointment";

        /// <summary>
        /// Offers what the appointment allows, and a new appointment for its patient.
        /// </summary>
        private async void DisplayOptions(AppointmentModel appointment)
        {
            var options = new List<string>();
            // Check-in and check-out appear only when the appointment allows them; New Appointment
            // is always offered.
            if (appointment.CanCheckIn)
            {
                options.Add(CheckIn);
            }
            if (appointment.CanCheckOut)
            {
                options.Add(CheckOut);
            }
            options.Add(NewAppointment);

            try
            {
                // Cancel, or any text that is not one of the options, matches no case, so nothing
                // happens.
                switch (await _dialogService.DisplayActionSheetAsync(appointment.PatientName, "Cancel", null, options.ToArray()))
                {
                    case CheckIn:
                        // The day sheet is reloaded so the appointment shows its new status.
                        await _appointmentService.CheckInAppointment(appointment);
                        LoadAppointments();
                        break;
                    case CheckOut:
                        await _appointmentService.CheckOutAppointment(appointment);
                        LoadAppointments();
                        break;
                    case NewAppointment:
                        // The appointment holds only the patient's id, so the full patient is
                        // fetched first and passed to the appointment form, which opens modally.
                        await _navigationService.NavigateAsync("Navigation/CreateAppointment",
                            new NavigationParameters { { CreateAppointmentPageViewModel.PatientModelParamName, await _patientService.GetPatient(appointment.PatientId) } },
                            useModalNavigation: true);
                        break;
                }
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
        }

        private async void ShowAppointmentPatient(AppointmentModel appointment)
        {
            try
            {
                // Fetches the full patient by id, then opens the workspace the same way as a
                // patient row does.
                ShowPatient(await _patientService.GetPatient(appointment.PatientId));
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
        }

        private async void ShowPatient(PatientModel patient)
        {
            // PatientProfilePageViewModel reads the patient from this "model" key.
            await _navigationService.NavigateAsync("PatientWorkspace", new NavigationParameters { { "model", patient } });
        }

        /// <summary>
        /// Runs at start-up, from the refresh command, and after each ScriptSignedEvent; errors are
        /// shown rather than thrown.
        /// </summary>
        private async void LoadUnsignedScripts()
        {
            try
            {
                IsRefreshingScripts = true;
                var scripts = await _scriptService.GetUnsignedScripts();
                // Cleared only after the fetch succeeds, so a failure keeps the previous queue.
                UnsignedScripts.Clear();
                UnsignedScripts.AddRange(scripts);
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsRefreshingScripts = false;
            }
        }

        /// <summary>
        /// Opens the script's sign page; the unsigned scripts of its series are signed with it.
        /// </summary>
        private async void ShowScript(UnsignedScriptModel script)
        {
            // Collects the other queued scripts that share the chosen script's type and patient,
            // and only when both are flagged as associated. For example, choosing an associated
            // methadone script for patient 7 gathers patient 7's other associated methadone
            // scripts. A script that is not associated gets an empty list. Two scripts with no
            // patient both compare as null and so match.
            var associatedScripts = UnsignedScripts.Where(s => s != script && script.IsAssociatedWithOtherScripts && s.IsAssociatedWithOtherScripts
                && s.Type == script.Type && s.Patient?.Id == script.Patient?.Id).ToList();
            var parameters = new NavigationParameters
            {
                { SignScriptPageViewModel.ModelParamName, script },
                { SignScriptPageViewModel.AssociatedScriptsParamName, associatedScripts },
                { SignScriptPageViewModel.AutoSignPermissionParamName, script.CanAutoSign }
            };
            // The sign page opens modally inside a navigation page.
            await _navigationService.NavigateAsync("Navigation/" + SignPage(script), parameters, useModalNavigation: true);
        }

        private static string SignPage(UnsignedScriptModel script)
        {
            switch (script.Type)
            {
                case ScriptDrugType.Methadone:
                    return "SignMethadoneScript";
                case ScriptDrugType.Suboxone:
                    return "SignSuboxoneScript";
                case ScriptDrugType.Cannabinoid:
                    return "SignCannabinoidScript";
                default:
                    // Every type not listed above is treated as a general script, and its
                    // IsCommentBased flag picks between the comment-based and general sign pages.
                    return ((UnsignedGeneralScriptModel)script).IsCommentBased ? "SignCommentBasedScript" : "SignGeneralScript";
            }
        }
    }
}
