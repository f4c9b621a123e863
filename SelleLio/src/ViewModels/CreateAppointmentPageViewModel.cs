/*
 * Drives the screen that books an appointment for one patient. InitializeAsync takes the patient
 * from the navigation parameters, loads the service's prefill data into the option lists and picks
 * defaults. The Role and Provider setters cascade: choosing a role narrows the provider list, and
 * choosing a provider refreshes its clinics, duration and appointment type. Saving builds a create
 * model from the selections, asks the service for scheduling warnings and confirms them through
 * dialogs. It then creates the appointment, optionally checks it in, publishes
 * AppointmentCreatedEvent and navigates back, while IsBusy keeps both commands disabled.
 */
#region

using System;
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

#endregion

namespace SelleLio.ViewModels
{
    public class CreateAppointmentPageViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Navigation parameter key under which the caller passes the PatientModel; without it
        /// InitializeAsync loads nothing and every list stays empty.
        /// </summary>
        public const string PatientModelParamName = "patient";

        private PatientModel _patient;
        private AppointmentProviderModel _provider;
        private AppointmentClinicModel _clinic;
        private AppointmentRoleModel _role;
        private AppointmentTypeExtendedModel _appointmentType;
        private AppointmentAppSpecificInfoModel _appointmentReason;
        private AppointmentAppSpecificInfoModel _appointmentResource;
        /// <summary>
        /// The scheduled moment is held as a separate date and time of day so each can be set on
        /// its own; PopulateModel adds them back together.
        /// </summary>
        private DateTime _scheduleDate;
        private TimeSpan _scheduleTime;
        /// <summary>
        /// Overwritten with the provider's default each time Provider changes, so a value set
        /// before choosing a provider does not survive that change.
        /// </summary>
        private int _duration;
        private bool _isWalkIn;
        private bool _checkInOnSave;
        private string _comments = string.Empty;

        private readonly IAppointmentService _appointmentService;
        private readonly IEventAggregator _eventAggregator;

        #endregion

        #region Properties

        public PatientModel Patient
        {
            get => _patient;
            set => SetProperty(ref _patient, value);
        }

        public AppointmentProviderModel Provider
        {
            get => _provider;
            // Changing Provider runs OnProviderChanged, which reloads Clinics and resets Clinic,
            // Duration and AppointmentType.
            set => SetProperty(ref _provider, value, OnProviderChanged);
        }

        public AppointmentClinicModel Clinic
        {
            get => _clinic;
            set => SetProperty(ref _clinic, value);
        }

        public AppointmentRoleModel Role
        {
            get => _role;
            set => SetProperty(ref _role, value, OnRoleChanged);
        }

        public AppointmentTypeExtendedModel AppointmentType
        {
            get => _appointmentType;
            set => SetProperty(ref _appointmentType, value);
        }

        public AppointmentAppSpecificInfoModel AppointmentReason
        {
            get => _appointmentReason;
            set => SetProperty(ref _appointmentReason, value);
        }

        public AppointmentAppSpecificInfoModel AppointmentResource
        {
            get => _appointmentResource;
            set => SetProperty(ref _appointmentResource, value);
        }

        public DateTime ScheduleDate
        {
            get => _scheduleDate;
            set => SetProperty(ref _scheduleDate, value);
        }

        public TimeSpan ScheduleTime
        {
            get => _scheduleTime;
            set => SetProperty(ref _scheduleTime, value);
        }

        public int Duration
        {
            get => _duration;
            set => SetProperty(ref _duration, value);
        }

        public bool IsWalkIn
        {
            get => _isWalkIn;
            set => SetProperty(ref _isWalkIn, value);
        }

        public bool CheckInOnSave
        {
            get => _checkInOnSave;
            set => SetProperty(ref _checkInOnSave, value);
        }

        public string Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        #region SourceLists

        /// <summary>
        ///     Source Providers Collection
        ///     Use this collection internally to perform filter on it
        ///     other properties will be bound to it.
        /// </summary>
        private ObservableCollection<AppointmentProviderModel> SourceProviders { get; set; }
            = new ObservableCollection<AppointmentProviderModel>();

        /// <summary>
        /// Starts as the full prefill list and, once a Role is set, holds only the providers whose
        /// RoleId matches it.
        /// </summary>
        public ObservableCollection<AppointmentProviderModel> Providers { get; }
            = new ObservableCollection<AppointmentProviderModel>();

        /// <summary>
        /// Refilled with the selected provider's UserClinics on each provider change.
        /// </summary>
        public ObservableCollection<AppointmentClinicModel> Clinics { get; set; }
            = new ObservableCollection<AppointmentClinicModel>();

        public ObservableCollection<AppointmentRoleModel> Roles { get; }
            = new ObservableCollection<AppointmentRoleModel>();

        public ObservableCollection<AppointmentTypeExtendedModel> AppointmentTypes { get; }
            = new ObservableCollection<AppointmentTypeExtendedModel>();

        public ObservableCollection<AppointmentAppSpecificInfoModel> AppointmentReasons { get; }
            = new ObservableCollection<AppointmentAppSpecificInfoModel>();

        public ObservableCollection<AppointmentAppSpecificInfoModel> AppointmentResources { get; }
            = new ObservableCollection<AppointmentAppSpecificInfoModel>();

        #endregion

        #endregion

        #region Constructor

        public CreateAppointmentPageViewModel(INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IEventAggregator eventAggregator,
            IAppointmentService appointmentService)
            : base(navigationService, dialogService, activityLogger)
        {
            _eventAggregator = eventAggregator;
            _appointmentService = appointmentService;
            
            // Initialize commands
            SaveCommand = new DelegateCommand(Save, CanSave);
            // Both commands are enabled only while IsBusy is false, and they learn of changes to
            // it through OnIsBusyChanged.
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
        }

        #endregion

        #region Public methods

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Patient must be set before Prefill, because the prefill request reads it and
            // OnProviderChanged reads Patient.ClinicId.
            if (parameters.ContainsKey(PatientModelParamName))
            {
                Patient = parameters.GetValue<PatientModel>(PatientModelParamName);
                await Prefill();
            }
        }

        #endregion

        #region Private methods

        private async Task Prefill()
        {
            // The service result is applied synchronously by DoPrefill, so all lists and defaults
            // are in place before InitializeAsync completes.
            AppointmentPrefillModel prefillModel =
                await _appointmentService.GetAppointmentPrefillInfo(Patient);

            DoPrefill(prefillModel);
        }

        private void DoPrefill(AppointmentPrefillModel prefillModel)
        {
            // SourceProviders keeps the unfiltered list because OnRoleChanged clears Providers and
            // rebuilds it from this copy.
            SourceProviders.AddRange(prefillModel.Providers);

            Providers.AddRange(prefillModel.Providers);

            Roles.AddRange(prefillModel.Roles);
            AppointmentTypes.AddRange(prefillModel.AppointmentTypesExtended);
            AppointmentReasons.AddRange(prefillModel.AppointmentReasons);
            AppointmentResources.AddRange(prefillModel.AppointmentResources);

            // Providers[0] throws if the prefill has no providers, and a missing match falls back
            // to it, so the "provider != null" check below is false only if that entry is null.
            // SingleOrDefault also throws if two providers share the id.
            AppointmentProviderModel provider =
                Providers.SingleOrDefault(p => p.Id == prefillModel.ProviderId)
                ?? Providers[0];
            
            if (provider != null)
            {
                // Role is set before Provider so that the role filter runs first. For a provider
                // with RoleId 3, the role with RoleID 3 is selected, and Providers shrinks to
                // providers with RoleId 3, which still include this one. Setting Provider then
                // triggers the clinic, duration and type defaults. When no role matches, Role is
                // set to null.
                Role = Roles.FirstOrDefault(o => o.RoleID == provider.RoleId);
            }

            Provider = provider;
            // Reason and resource are matched in the same prefill lists that were added to
            // AppointmentReasons and AppointmentResources; an unmatched id leaves the selection
            // null.
            AppointmentReason = prefillModel.AppointmentReasons
                .FirstOrDefault(o => o.AppSpecificInfoId == prefillModel.AppointmentReasonId);

            AppointmentResource = prefillModel.AppointmentResources
                .FirstOrDefault(o => o.AppSpecificInfoId == prefillModel.AppointmentResourceId);

            // A prefill time of 09:30 gives ScheduleDate at midnight of that day and ScheduleTime
            // 09:30:00.
            ScheduleDate = prefillModel.ScheduleDate.Date;
            ScheduleTime = prefillModel.ScheduleDate.TimeOfDay;
        }

        private void OnRoleChanged()
        {
            if (Providers != null)
            {
                // When Role is null, no provider passes the check, so the list ends up empty.
                Providers.Clear();

                foreach (var provider in SourceProviders)
                {
                    if ((Role != null) && (provider.RoleId == Role.RoleID))
                    {
                        Providers.Add(provider);
                    }
                }
            }
        }

        private void OnProviderChanged()
        {
            // A null Provider leaves Clinics, Clinic, Duration and AppointmentType as they were.
            if (Provider != null)
            {
                // Clinics is replaced on each provider change, and the selected Clinic is kept
                // only when the new provider serves it too.
                Clinics.Clear();
                Clinics.AddRange(Provider.UserClinics);
                Clinic = Clinics.FirstOrDefault(o => o.ClinicId == Clinic?.ClinicId);

                // This fallback takes the first clinic in list order that is either marked primary
                // or is the patient's clinic, so it does not prefer primary. For a list [patient's
                // clinic, primary clinic], the patient's clinic is chosen.
                if (Clinic == null)
                {
                    Clinic = Clinics.FirstOrDefault(o => o.IsPrimary.GetValueOrDefault() || (o.ClinicId == Patient.ClinicId));
                }

                if (Clinic == null)
                {
                    // Final fallback is the first clinic; Clinic stays null when the provider has
                    // no clinics.
                    Clinic = Clinics.FirstOrDefault();
                }

                Duration = Provider.DefaultDuration;

                // Null when the provider's default type id is not among AppointmentTypes.
                AppointmentType =
                    AppointmentTypes.FirstOrDefault(o => o.AppointmentTypeExtendedId == Provider.DefaultAppointmentTypeId);
            }
        }

        #region Save

        private AppointmentCreateModel CreateModel()
        {
            return new AppointmentCreateModel();
        }

        /// <summary>
        /// Reads Patient and every selection without null checks, so all must be set. A missing one
        /// raises an exception, which Submit's catch shows as an alert.
        /// </summary>
        private void PopulateModel(AppointmentCreateModel model)
        {
            model.PatientId = Patient.Id;
            model.ProviderId = Provider.Id;
            model.RoleId = Role.RoleID;
            model.ClinicId = Clinic.ClinicId;
            model.Duration = Duration;
            model.AppointmentTypeExtendedId = AppointmentType.AppointmentTypeExtendedId;
            model.AppointmentReasonId = AppointmentReason.AppSpecificInfoId;
            model.AppointmentResourceId = AppointmentResource.AppSpecificInfoId;
            model.Comments = Comments;
            model.IsWalkIn = IsWalkIn;
            // Kind is forced to Local without shifting the clock value; a date at midnight plus
            // 14:15 becomes that day at 14:15 local time.
            model.ScheduleDate = DateTime.SpecifyKind(ScheduleDate + ScheduleTime, DateTimeKind.Local);
        }

        private async Task Submit(bool checkIn = false)
        {
            try
            {
                // Setting IsBusy runs OnIsBusyChanged, which disables both commands until the
                // finally block clears it, so a second tap cannot start another save.
                IsBusy = true;

                var model = CreateModel();
                PopulateModel(model);
                AppointmentWarningInfo infoModel = await GetAppointmentWarningInfo(model);

                // False when the user declines a warning or the slot is explicitly non-working;
                // then nothing is created and the page stays open.
                var result = await CheckInfoModel(infoModel);
                if (result == true)
                {
                    AppointmentModel createdAppointment = await _appointmentService.CreateAppointment(Patient, model);
                    if (checkIn == true) {
                        // Check-in uses the appointment returned by the create call, so it runs
                        // only after creation succeeded.
                        await _appointmentService.CheckInAppointment(createdAppointment);
                    }

                    // This event will trigger a refresh of the Appointment List
                    _eventAggregator
                        .GetEvent<AppointmentCreatedEvent>()
                        .Publish();

                    // Reached only when creation, and check-in if requested, finished without an
                    // exception. IsBusy stays true through the following delay, keeping the
                    // commands disabled while the page animates away.
                    await _navigationService.GoBackAsync(null, true, true);

                    // Wait for the navigation animations to finish
                    await Task.Delay(500);
                }
            }
            catch (Exception ex)
            {
                // An exception from building the model, the service calls or navigation ends here
                // and is shown as an alert; the user stays on the page.
                await _dialogService.DisplayAlertAsync("Appointment create error", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void Save()
        {
            // CheckInOnSave decides whether Submit also checks the new appointment in.
            await Submit(CheckInOnSave);
        }

        private bool CanSave()
        {
            return !IsBusy;
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            // The commands do not observe IsBusy themselves, so they must be told to re-evaluate
            // CanSave and CanCancel whenever it changes.
            SaveCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }
        #endregion

        private async Task<AppointmentWarningInfo> GetAppointmentWarningInfo(AppointmentCreateModel model)
        {
            return await _appointmentService.GetAppointmentWarningInfo(Patient, model);
        }

        private async Task<bool> CheckInfoModel(AppointmentWarningInfo infoModel)
        {
            bool result = true;

            // The description comes from matching AppointmentType's id in AppointmentTypes, which
            // needs AppointmentType set; PopulateModel has already dereferenced it earlier in
            // Submit.
            string providerName = Provider.FullName;
            string appointmentTypeDisplayValue = AppointmentTypes
                .FirstOrDefault(o => o.AppointmentTypeExtendedId == AppointmentType.AppointmentTypeExtendedId).Description;

            // At most one working-hours branch applies. The two soft cases ask Yes/No, while the
            // explicit non-working case only informs and returns false at once, skipping the
            // remaining checks.
            if (infoModel.WarnAboutWorkingHours == AppointmentTimeWorkingHourCheckResult.WorkingHoursForClinic)
            {
                if (result == true)
                {
                    result = await _dialogService.DisplayAlertAsync(
                        "Appointment Scheduling",
                        providerName + " has no scheduled " + appointmentTypeDisplayValue + " working hours at this time slot. However the clinic is open. Use this time slot anyway?",
                        "Yes", 
                        "No");
                }
            }
            else if (infoModel.WarnAboutWorkingHours == AppointmentTimeWorkingHourCheckResult.NonWorkingHours)
            {
                if (result == true)
                {
                    result = await _dialogService.DisplayAlertAsync(
                        "Appointment Scheduling",
                        providerName + " has no scheduled " + appointmentTypeDisplayValue + " working hours at this time slot and the clinic is closed. Use this time slot anyway?",
                        "Yes", 
                        "No");
                }
            }
            else if (infoModel.WarnAboutWorkingHours == AppointmentTimeWorkingHourCheckResult.NonWorkingHoursExplicitlySetForUser)
            {
                await _dialogService.DisplayAlertAsync(
                    "Appointment Scheduling",
                    "The selected Appointment Time has been explicitly set as Non-working time. Please select a different timeslot.",
                    "OK");
                return false;
            }

            // Each later prompt runs only while result is still true, so the first "No" ends the
            // questioning. Accepting the past-date warning and declining the multiple-appointment
            // one skips the double-book prompt and returns false.
            if (infoModel.WarnAboutPastDate == true)
            {
                if (result == true)
                {
                    result = await _dialogService.DisplayAlertAsync(
                        "Appointment Scheduling" ,
                        "You are about to book this appointment in the past. Are you sure you would like to continue?",
                        "Yes",
                        "No");
                }
            }

            if (infoModel.WarnAboutMultipleAppointments == true)
            {
                if (result == true)
                {
                    result = await _dialogService.DisplayAlertAsync(
                        "Appointment Scheduling" ,
                        "Another appointment already exists for this record on this date. Continue?",
                        "Yes",
                        "No");
                }
            }

            if (infoModel.WarnAboutDoubleBook == true)
            {
                if (result == true)
                {
                    result = await _dialogService.DisplayAlertAsync(
                        "Appointment Scheduling" ,
                        "Another appointment already exists at this time for this provider. Continue?",
                        "Yes",
                        "No");
                }
            }

            // True when no warning applied or every warning shown was accepted.
            return result;
        }

        private async void Cancel()
        {
            // The page is left only after the user confirms discarding; answering No keeps the
            // page and its entries.
            if (await _dialogService.DisplayAlertAsync("Dismiss appointment",
                "Are you sure you want to discard your changes?", "Yes", "No"))
            {
                await _navigationService.GoBackAsync(null, true, true);
            }
        }

        private bool CanCancel()
        {
            return !IsBusy;
        }

        #endregion
    }
}
