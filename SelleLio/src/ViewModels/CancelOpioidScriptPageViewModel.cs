/*
 * A base view model for a page that cancels an opioid script, plus a Suboxone subclass that talks
 * to the script service. InitializeAsync reads the patient and script from navigation parameters
 * and runs LoadData, which calls the subclass Prefill. Prefill fetches a prefill model and hands
 * it to DoPrefill, and LoadData then selects the first cancel type. The carry and in-stock dose
 * totals are recomputed on every read from their lists, counting only doses dated after
 * CancelDate, and they decide whether a dose-handling choice is shown and sent. On confirmation
 * the subclass submits a CancelScriptModel and marks the script cancelled; the base then publishes
 * ScriptCancelledEvent and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// Subclasses must implement Prefill, normally by calling DoPrefill. To submit the cancellation
    /// they override CancelScript and call base.CancelScript only after the server call succeeds.
    /// </summary>
    public abstract class CancelOpioidScriptPageViewModel : BaseViewModel
    {
        #region Fields

        private PatientModel _patient;
        private PatientModel _patientModel;
        private OpioidScriptModel _scriptModel;
        private CancelScriptModel _cancelScriptModel;

        private List<CancelType> _cancelTypes;

        private DateTime _originalStartDate;
        private DateTime _originalEndDate;
        private DateTime _cancelDate;
        private string _comments;
        private CancelType _selectedCancelType;

        private List<DoseCancelType> _doseCancelTypes;

        private List<CarryDoseModel> _carryDoses;
        private int _totalCarryDoses;
        private bool _isCarryDoseVisible;

        private List<InStockDoseModel> _inStockDoses;
        private int _totalInStockDoses;
        private bool _isInStockDoseVisible;

        private DoseCancelType _carryCancelType;
        private DoseCancelType _inStockCancelType;

        protected readonly IEventAggregator _eventAggregator;
        protected readonly IScriptService _scriptService;

        #endregion

        #region Properties

        public PatientModel Patient
        {
            get { return _patient; }
            set { SetProperty(ref _patient, value); }
        }

        public PatientModel PatientModel
        {
            get { return _patientModel; }
            set { SetProperty(ref _patientModel, value); }
        }

        public OpioidScriptModel ScriptModel
        {
            get { return _scriptModel; }
            set { SetProperty(ref _scriptModel, value); }
        }

        public CancelScriptModel CancelScriptModel
        {
            get { return _cancelScriptModel; }
            set { SetProperty(ref _cancelScriptModel, value); }
        }


        public List<CancelType> CancelTypes
        {
            get { return _cancelTypes; }
            set { SetProperty(ref _cancelTypes, value); }
        }

        public DateTime OriginalStartDate
        {
            get { return _originalStartDate; }
            set { SetProperty(ref _originalStartDate, value); }
        }

        public DateTime OriginalEndDate
        {
            get { return _originalEndDate; }
            set { SetProperty(ref _originalEndDate, value); }
        }

        /// <summary>
        /// Both dose totals compare each dose's date with this value, so changing it re-notifies
        /// them. For example, moving the cancel date past the last carry dose drops TotalCarryDoses
        /// to 0 and hides the carry section.
        /// </summary>
        public DateTime CancelDate
        {
            get { return _cancelDate; }
            set
            {
                SetProperty(ref _cancelDate, value, () =>
                {
                    RaisePropertyChanged(nameof(TotalCarryDoses));
                    RaisePropertyChanged(nameof(IsCarryDoseVisible));
                    RaisePropertyChanged(nameof(TotalInStockDoses));
                    RaisePropertyChanged(nameof(IsInStockDoseVisible));
                });
            }
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        public CancelType SelectedCancelType
        {
            get { return _selectedCancelType; }
            set { SetProperty(ref _selectedCancelType, value); }
        }

        /// <summary>
        /// The bounds come from the prefill model. Their backing fields, declared further down,
        /// start at DateTime.MinValue and DateTime.MaxValue until DoPrefill sets them.
        /// </summary>
        public DateTime EarliestCancelDate
        {
            get { return _earliestCancelDate; }
            set { SetProperty(ref _earliestCancelDate, value); }
        }

        public DateTime LatestCancelDate
        {
            get { return _latestCancelDate; }
            set { SetProperty(ref _latestCancelDate, value); }
        }

        public List<DoseCancelType> DoseCancelTypes
        {
            get { return _doseCancelTypes; }
            set { SetProperty(ref _doseCancelTypes, value); }
        }

        public List<CarryDoseModel> CarryDoses
        {
            get { return _carryDoses; }
            set
            {
                // The total and its visibility are re-notified because their getters count this list.
                SetProperty(ref _carryDoses, value, () =>
                {
                    RaisePropertyChanged(nameof(TotalCarryDoses));
                    RaisePropertyChanged(nameof(IsCarryDoseVisible));
                });
            }
        }

        public int TotalCarryDoses
        {
            // The total is recomputed from CarryDoses and CancelDate on every read, and a null
            // list counts as 0. The comparison is strict and includes time of day. For example,
            // with doses on the 3rd, 4th and 5th at midnight and CancelDate the 4th at midnight,
            // only the 5th is counted, giving 1.
            get
            {
                var result = 0;
                if (CarryDoses != null)
                {
                    foreach (var dose in CarryDoses)
                    {
                        if (dose.DoseDate > CancelDate)
                        {
                            result++;
                        }
                    }
                }

                return result;
            }
            set
            {
                SetProperty(ref _totalCarryDoses, value, () =>
                {
                    RaisePropertyChanged(nameof(IsCarryDoseVisible));
                });
            }
        }

        /// <summary>
        /// True when at least one carry dose falls after CancelDate. CreateCancelScriptModel also
        /// uses this to decide whether to send a carry handling.
        /// </summary>
        public bool IsCarryDoseVisible
        {
            get { return TotalCarryDoses > 0; }
            set { SetProperty(ref _isCarryDoseVisible, value); }
        }

        public List<InStockDoseModel> InStockDoses
        {
            get { return _inStockDoses; }
            set
            {
                SetProperty(ref _inStockDoses, value, () =>
                {
                    RaisePropertyChanged(nameof(TotalInStockDoses));
                    RaisePropertyChanged(nameof(IsInStockDoseVisible));
                });
            }
        }

        /// <summary>
        /// Counts in-stock doses in the same way as the carry total: strictly after CancelDate, and
        /// 0 when the list is null.
        /// </summary>
        public int TotalInStockDoses
        {
            get
            {
                var result = 0;

                if (InStockDoses != null)
                {
                    foreach (var dose in InStockDoses)
                    {
                        if (dose.DoseDate > CancelDate)
                        {
                            result++;
                        }
                    }
                }

                return result;
            }
            set
            {
                SetProperty(ref _totalInStockDoses, value, () =>
                {
                    RaisePropertyChanged(nameof(IsInStockDoseVisible));
                });
            }
        }

        public bool IsInStockDoseVisible
        {
            get { return TotalInStockDoses > 0; }
            set { SetProperty(ref _isInStockDoseVisible, value); }
        }

        /// <summary>
        /// DoPrefill defaults this to the first dose cancel type. It is only included in the cancel
        /// model while carry doses are visible.
        /// </summary>
        public DoseCancelType CarryCancelType
        {
            get { return _carryCancelType; }
            set { SetProperty(ref _carryCancelType, value); }
        }

        public DoseCancelType InStockCancelType
        {
            get { return _inStockCancelType; }
            set { SetProperty(ref _inStockCancelType, value); }
        }

        public DelegateCommand CancelScriptCommand { get; private set; }
        public DelegateCommand CloseScriptCommand { get; private set; }

        #endregion

        /// <summary>
        /// Both commands can always execute; busy state and confirmation are handled inside the
        /// handlers.
        /// </summary>
        public CancelOpioidScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator) : base(navigationService, dialogService, activityLogger)
        {
            CancelScriptCommand = new DelegateCommand(CancelScript, () => true);
            CloseScriptCommand = new DelegateCommand(CloseScript, () => true);

            _scriptService = scriptService;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Publishing before navigating lets subscribers refresh their script data while this page
        /// is leaving the stack.
        /// </summary>
        protected virtual void CancelScript()
        {
            _eventAggregator.GetEvent<ScriptCancelledEvent>().Publish();
            _navigationService.GoBackAsync(null, true, true);
        }

        /// <summary>
        /// Leaves the page without submitting anything. IsBusy stays true through the navigation
        /// plus a 500 ms delay.
        /// </summary>
        protected async void CloseScript()
        {
            IsBusy = true;

            await _navigationService.GoBackAsync(null, true, true);
            await Task.Delay(500);

            IsBusy = false;
        }

        /// <summary>
        /// The "Patient" and "ScriptModel" keys must be supplied by the navigating page; Prefill
        /// passes both to the script service.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            Patient = parameters.GetValue<PatientModel>("Patient");
            ScriptModel = parameters.GetValue<OpioidScriptModel>("ScriptModel");

            await LoadData();
        }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;

                await Prefill();

                // This requires Prefill to have set CancelTypes to a non-empty list, because First
                // throws on an empty sequence.
                SelectedCancelType = CancelTypes.First();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private DateTime _earliestCancelDate = DateTime.MinValue;
        private DateTime _latestCancelDate = DateTime.MaxValue;

        protected abstract Task Prefill();

        /// <summary>
        /// SelectedCancelType must be set, and any dose section that is visible needs its cancel
        /// type set. For example, if no in-stock doses fall after CancelDate, InStockCancelType is
        /// sent as null whatever the user picked.
        /// </summary>
        protected virtual CancelScriptModel CreateCancelScriptModel()
        {
            return new CancelScriptModel
            {
                CancelTypeId = SelectedCancelType.Id,
                CancelDate = CancelDate,
                CancelComments = Comments,
                CarryCancelType = !IsCarryDoseVisible ? null : (DoseCancelTypeEnum?)CarryCancelType.Type,
                InStockCancelType = !IsInStockDoseVisible ? null : (DoseCancelTypeEnum?)InStockCancelType.Type
            };
        }

        /// <summary>
        /// DoseCancelTypes must be non-empty, and both dose handlings default to its first entry.
        /// CancelDate and the dose lists each re-notify the totals and their visibility, so the order
        /// of these assignments does not matter.
        /// </summary>
        protected void DoPrefill(CancelOpioidScriptPrefillModel prefillModel)
        {
            OriginalStartDate = prefillModel.OriginalStartDate;
            OriginalEndDate = prefillModel.OriginalEndDate;
            CancelDate = prefillModel.CancelDate;

            EarliestCancelDate = prefillModel.EarliestCancelDate;
            LatestCancelDate = prefillModel.LatestCancelDate;

            CancelTypes = prefillModel.CancelTypes;

            CarryDoses = prefillModel.CarryDoses;
            InStockDoses = prefillModel.InStockDoses;

            DoseCancelTypes = prefillModel.DoseCancelTypes;

            CarryCancelType = DoseCancelTypes.First();
            InStockCancelType = DoseCancelTypes.First();
        }
    }

    /// <summary>
    /// Supplies the Suboxone-specific prefill and cancel calls on top of the shared base behaviour.
    /// </summary>
    public class CancelSuboxoneScriptPageViewModel : CancelOpioidScriptPageViewModel
    {
        public CancelSuboxoneScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator) : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
        }

        /// <summary>
        /// The script is passed with an as-cast, so it arrives as null if ScriptModel is not a
        /// SuboxoneScriptModel. A failure is shown as an alert and leaves the page fields unfilled.
        /// </summary>
        protected override async Task Prefill()
        {
            try
            {
                IsBusy = true;

                var prefillModel = await _scriptService.GetCancelSuboxoneScriptPrefillInfo(
                    Patient, ScriptModel as SuboxoneScriptModel);

                DoPrefill(prefillModel);

                // Holds the busy indicator briefly after the fields are bound.
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Suboxone script cancellation error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks for confirmation first; answering "No" returns with nothing changed. Any failure
        /// resets IsBusy and shows the exception message in an alert.
        /// </summary>
        protected override async void CancelScript()
        {
            try
            {
                var result = await _dialogService.DisplayAlertAsync("DrataLor", "Are you sure you want to cancel this script?", "Yes", "No");
                if (!result)
                {
                    return;
                }

                IsBusy = true;

                var model = CreateCancelScriptModel();

                await _scriptService.CancelSuboxoneScript(Patient.Id, ScriptModel.Id, model);

                // This is set only after the service call has succeeded, so a failed cancel leaves
                // the shared ScriptModel uncancelled. Then the base publishes the event and
                // navigates back.
                ScriptModel.IsCancelled = true;
                base.CancelScript();

                await Task.Delay(500);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await _dialogService.DisplayAlertAsync("Suboxone script cancellation error", ex.Message, "OK");
            }
        }
    }
}
