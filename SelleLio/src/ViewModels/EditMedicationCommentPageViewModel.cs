/*
 * Loads the comment stored for one medication of one patient, or builds a blank one when none
 * exists, and saves it back through a single add-or-update call. InitializeAsync takes the
 * medication and script models from the navigation parameters, then LoadComment uses both ids for
 * the lookup, so both models must be set before it runs. Save passes the saved comment back to the
 * previous page. Close leaves the page without saving.
 */
using Prism.Navigation;
using Prism.Services;
using SelleLio.Models;
using SelleLio.Services;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;
using Prism.Commands;
using SelleLio.Helpers;
using Prism.Events;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// Edits the comment on one detected medication for the patient of a script being created,
    /// returning the saved comment to the previous page.
    /// </summary>
    public class EditMedicationCommentPageViewModel : BaseViewModel
    {

        /// <summary>
        /// InitializeAsync sets these two properties only when the matching parameter is non-null,
        /// so a missing parameter leaves any earlier value in place.
        /// </summary>
        public AutoDetectedMedicationModel CurrentMedModel { get; set; }
        public GeneralScriptCreateModel CurrentScriptModel { get; set; }

        public const string MedicationModelParamName = "med";
        public const string ScriptCreateModelParamName = "script";

        private MedicationCommentModel _currentMedicationComment;

        protected readonly IScriptService _scriptService;
        protected readonly IEventAggregator _eventAggregator;

        public MedicationCommentModel CurrentMedicationComment
        {
            get => _currentMedicationComment;
            set => SetProperty(ref _currentMedicationComment, value);
        }

        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        public EditMedicationCommentPageViewModel(INavigationService navigationService, IPageDialogService dialogService,
            IActivityLogger activityLogger, IScriptService scriptService, IEventAggregator eventAggregator)
            : base(navigationService, dialogService, activityLogger)
        {
            _scriptService = scriptService;
            _eventAggregator = eventAggregator;

            SaveCommand = new DelegateCommand(Save);
            CloseCommand = new DelegateCommand(Close);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Both parameters are required in practice, because LoadComment dereferences the
            // script and the medication models.
            if (parameters.GetValue<AutoDetectedMedicationModel>(MedicationModelParamName) != null)
            {
                CurrentMedModel = parameters.GetValue<AutoDetectedMedicationModel>(MedicationModelParamName);
            }

            if (parameters.GetValue<GeneralScriptCreateModel>(ScriptCreateModelParamName) != null)
            {
                CurrentScriptModel = parameters.GetValue<GeneralScriptCreateModel>(ScriptCreateModelParamName);
            }

            await LoadComment();
        }

        private async Task LoadComment()
        {
            // The lookup uses the patient id taken from the script model together with the
            // medication id. A null result means no comment has been stored yet.
            CurrentMedicationComment = await _scriptService.GetMedicationComment(CurrentScriptModel.PatientId, CurrentMedModel.Id);

            // Without a stored comment, a blank one is built so Save can add it through the same
            // call used for updates.
            if (CurrentMedicationComment == null)
            {
                CreateMedicationComment();
            }
        }

        private void CreateMedicationComment()
        {
            // The ids match the ones LoadComment looked up. Comments starts as the empty string
            // rather than null, so the editor opens with blank text.
            CurrentMedicationComment = new MedicationCommentModel()
            {
                MedicationID = this.CurrentMedModel.Id,
                PatientID = this.CurrentScriptModel.PatientId,
                MedicationName = this.CurrentMedModel.Name,
                Comments = ""
            };
        }

        private async void Save()
        {
            try
            {
                IsBusy = true;
                // The edited object is sent as it stands. If this call throws, GoBackAsync is
                // skipped and the page stays open with the user's text.
                await _scriptService.AddOrUpdateMedicationComment(this.CurrentMedicationComment);
                // The caller receives the saved comment under the "comment" key.
                var parameters = new NavigationParameters
                {
                 {"comment", CurrentMedicationComment}
                };
                await _navigationService.GoBackAsync(parameters);
                // The delay runs after going back, so IsBusy stays set while the page transition
                // finishes.
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Medication comment save error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected async void Close()
        {
            // Going back without parameters passes no comment key, and nothing is saved.
            await _navigationService.GoBackAsync();
        }

    }
}
