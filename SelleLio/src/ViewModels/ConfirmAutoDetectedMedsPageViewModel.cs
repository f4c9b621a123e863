/*
 * Shows the medications the script service detects in a comment-based general script and lets the
 * user confirm them and edit per-medication comments before the script is created. InitializeAsync
 * takes the pending GeneralScriptCreateModel and loads detected meds using its patient id and
 * comments. EditComment navigates to a comment editor; when that page returns, OnNavigatedTo
 * applies the returned comment to the matching med. Confirm attaches the ids of confirmed meds,
 * creates the script, publishes GeneralScriptAddedEvent and navigates back with a "created" flag.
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
    public class ConfirmAutoDetectedMedsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// These parameter keys are shared with the pages that navigate here and the comment editor
        /// that navigates back.
        /// </summary>
        public const string ScriptCreateModelParamName = "script";
        public const string MedCommentParamName = "comment";

        protected readonly IScriptService _scriptService;
        protected readonly IEventAggregator _eventAggregator;

        public GeneralScriptCreateModel CurrentGeneralScriptModel { get; set; }

        private ObservableCollection<AutoDetectedMedicationModel> _autoDetectedMeds = new ObservableCollection<AutoDetectedMedicationModel>();
        public ObservableCollection<AutoDetectedMedicationModel> AutoDetectedMeds
        {
            get { return _autoDetectedMeds; }
            set { SetProperty(ref _autoDetectedMeds, value); }
        }

        private bool _showNoMedMessage;
        public bool ShowNoMedMessage
        {
            get { return _showNoMedMessage; }
            set { SetProperty(ref _showNoMedMessage, value); }
        }

        public DelegateCommand ConfirmCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand<AutoDetectedMedicationModel> EditCommentCommand { get; private set; }

        public ConfirmAutoDetectedMedsPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator) : base(navigationService, dialogService, activityLogger)
        {
            _scriptService = scriptService;
            _eventAggregator = eventAggregator;

            ConfirmCommand = new DelegateCommand(Confirm);
            CancelCommand = new DelegateCommand(Cancel);
            EditCommentCommand = new DelegateCommand<AutoDetectedMedicationModel>(EditComment);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The model is only replaced when the parameter is present. LoadAutoDetectedMeds reads
            // its PatientId and Comments.
            if (parameters.GetValue<GeneralScriptCreateModel>(ScriptCreateModelParamName) != null)
            {
                CurrentGeneralScriptModel = parameters.GetValue<GeneralScriptCreateModel>(ScriptCreateModelParamName);
            }

            await LoadAutoDetectedMeds();
        }

        /// <summary>
        /// A returning comment editor supplies a MedicationCommentModel under the comment key;
        /// other arrivals do nothing here.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Check if this page is being navigated to from editing a medication comment - parse the data and update the medication with the entered comment
            if (parameters.ContainsKey(MedCommentParamName))
            {
                var comment = parameters.GetValue<MedicationCommentModel>(MedCommentParamName);
                await UpdateMedicationComment(comment);
            }
        }

        /// <summary>
        /// Only the first med whose Id matches is updated. If none matches, the list is left as it
        /// was.
        /// </summary>
        private async Task UpdateMedicationComment(MedicationCommentModel comment)
        {
            IsBusy = true;

            foreach (var med in AutoDetectedMeds)
            {
                if (med.Id == comment.MedicationID)
                {
                    med.MedicationComment = comment.Comments;

                    // Clearing and re-adding the same items raises collection change
                    // notifications, so bound views redraw the edited entry.
                    var temp = new List<AutoDetectedMedicationModel>(AutoDetectedMeds);
                    AutoDetectedMeds.Clear();
                    AutoDetectedMeds.AddRange(temp);

                    await Task.Delay(500);

                    break;
                }
            }

            IsBusy = false;
        }

        private async Task LoadAutoDetectedMeds()
        {
            try
            {
                IsBusy = true;

                var data = await _scriptService.FindMedsInCommentBasedScript(
                    CurrentGeneralScriptModel.PatientId, CurrentGeneralScriptModel.Comments);

                // An empty result keeps the current collection (initially empty) and shows the
                // no-medication message instead.
                if (data.Any())
                {
                    var temp = new ObservableCollection<AutoDetectedMedicationModel>();
                    temp.AddRange(data);
                    AutoDetectedMeds = temp;
                    ShowNoMedMessage = false;
                }
                else
                {
                    ShowNoMedMessage = true;
                }
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Unable to load auto-detected meds", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the med and the pending script model so the editor can return both to this page.
        /// </summary>
        private async void EditComment(AutoDetectedMedicationModel model)
        {
            try
            {
                IsBusy = true;

                var parameters = new NavigationParameters
                {
                    { "med", model },
                    { ScriptCreateModelParamName, CurrentGeneralScriptModel }
                };

                await _navigationService.NavigateAsync("Navigation/EditMedicationComment", parameters, true, true);

                await Task.Delay(500);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void Confirm()
        {
            try
            {
                IsBusy = true;

                // Only meds marked confirmed are kept; if none are confirmed, an empty id list is
                // sent.
                CurrentGeneralScriptModel.DetectedMedications = AutoDetectedMeds.Where(o => o.IsConfirmed).Select(o => o.Id).ToList();

                await _scriptService.CreateGeneralScript(CurrentGeneralScriptModel);

                // The event is published only after creation succeeds; a failure shows an alert
                // and stays on this page.
                _eventAggregator.GetEvent<GeneralScriptAddedEvent>().Publish();

                var parameters = new NavigationParameters();
                parameters.Add("created", true);
                await _navigationService.GoBackAsync(parameters, true, true);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Script creation error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns without creating the script or publishing any event.
        /// </summary>
        private async void Cancel()
        {
            await _navigationService.GoBackAsync(null, true, true);
        }
    }
}
