/*
 * Page model for viewing one existing general script for a patient. From here the user can fax it,
 * remote-print it, start a new script from it, or cancel either the whole script or all its
 * medications. The script arrives as a navigation parameter in InitializeAsync. The logged-in
 * user, whose permissions gate both cancel commands, is loaded separately from the constructor
 * without being awaited, and each of those paths re-evaluates the cancel commands when it
 * finishes. Cancelling builds a cancel model from the medications flagged as cancelling and sends
 * it through the script service. It then marks the script cancelled, publishes
 * ScriptCancelledEvent and navigates back. The fax, print and cancel actions show errors in a
 * dialog and reset IsBusy in finally blocks.
 */
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
using SelleLio.Models;
using SelleLio.Helpers;
using SelleLio.Services;

using System;
using System.Threading.Tasks;
using System.Linq;
using Prism.Commands;

namespace SelleLio.ViewModels
{
    public class GeneralScriptPageViewModel : ScriptPageViewModel
    {

        #region Properties

        private GeneralScriptModel _script;

        public GeneralScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        /// <summary>
        /// Null until LoadUser completes; both cancel checks treat a null user as lacking
        /// permission.
        /// </summary>
        public UserModel User { get; set; }

        private IUserService _userService;

        public IUserService UserService
        {
            get => _userService;
            set => SetProperty(ref _userService, value);
        }
        #endregion

        #region Command delegates

        public DelegateCommand NewFromScriptCommand { get; private set; }
        public DelegateCommand CancelScriptCommand { get; private set; }
        public DelegateCommand CancelAllMedsCommand { get; private set; }

        #endregion

        #region Constructor

        public GeneralScriptPageViewModel(INavigationService navigationService, IPageDialogService dialogService,
            IActivityLogger activityLogger, IScriptService scriptService, IEventAggregator eventAggregator, IUserService userService)
            : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
            _userService = userService;
            // LoadUser runs without being awaited, so User may still be null when the cancel
            // CanExecute checks run; they re-run once it arrives.
            LoadUser();
            NewFromScriptCommand = new DelegateCommand(NewFromScript, CanNewFromScript);
            CancelScriptCommand = new DelegateCommand(CancelScript, CanCancelScript);
            CancelAllMedsCommand = new DelegateCommand(CancelAllMeds, CanCancelAllMeds);
        }

        /// <summary>
        /// Loads the logged in user in order to check permissions to see if they can cancel general scripts.
        /// </summary>
        private async void LoadUser()
        {
            this.User = await this.UserService.GetLoggedInUser();
            // Null-conditional because the commands are created after LoadUser starts. If the
            // awaited call completes synchronously, they are still null at this point.
            CancelScriptCommand?.RaiseCanExecuteChanged();
            CancelAllMedsCommand?.RaiseCanExecuteChanged();
        }

        #endregion

        #region Overriden methods

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Script is set only after the base initialization. Both cancel commands depend on it,
            // so they are re-evaluated here.
            Script = parameters.GetValue<GeneralScriptModel>(ModelParamName);
            CancelScriptCommand.RaiseCanExecuteChanged();
            CancelAllMedsCommand.RaiseCanExecuteChanged();
        }

        protected override void OnModelChanged()
        {
            base.OnModelChanged();
            // CanNewFromScript reads Patient and CanCancelScript reads Script, so both are
            // refreshed when the model changes.
            NewFromScriptCommand.RaiseCanExecuteChanged();
            CancelScriptCommand.RaiseCanExecuteChanged();
        }

        protected override async Task<byte[]> DoLoadSignature(ScriptModel scriptModel)
        {
            // The cast means this works only for GeneralScriptModel instances; any other
            // ScriptModel throws InvalidCastException.
            return await _scriptService.GetGeneralScriptSignature(Patient, (GeneralScriptModel) scriptModel);
        }

        #endregion

        #region Specific implementations

        protected override async void FaxScript()
        {
            try
            {
                IsBusy = true;

                await _scriptService.FaxGeneralScript(Patient.Id, Script.Id);

                // The toast names the script key and its pharmacy. IsBusy then stays true for
                // another 500 ms.
                var notificationString = $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", notificationString);

                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("General script fax error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async void PrintScript()
        {
            try
            {
                IsBusy = true;

                await _scriptService.PrintGeneralScript(Patient.Id, Script.Id);

                // Mirrors FaxScript, but calls the remote-print service and uses its own error
                // title.
                var notificationString = $"The script {Script.ScriptKey} has been remote printed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", notificationString);

                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("General script remote print error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Navigates back to the new script form with the current script's details.
        /// Adds a navigation parameter that will autofill the form with the current script's details.
        /// </summary>
        private async void NewFromScript()
        {
            // Validate may show a warning. A false result means the user declined, and nothing
            // else happens.
            bool proceed = await Validate();

            if (proceed)
            {
                IsBusy = true;

                var parameters = new NavigationParameters
                {
                    {"newfrom", true },
                    {"script", Script }
                    
                };
                await _navigationService.GoBackAsync(parameters);
                await Task.Delay(500);
                IsBusy = false;
            }
        }

        private bool CanNewFromScript()
        {
            // Starting a new script is allowed only for a patient who exists and is active.
            return !IsBusy && this.Patient != null && this.Patient.IsActive;
        }

        /// <summary>
        /// Cancels the current general script and returns back to the previous page.
        /// </summary>
        private async void CancelScript()
        {
            if (await _dialogService.DisplayAlertAsync("Cancel script", "Are you sure you wish to cancel this script?", "Yes", "No"))
            {
                try
                {
                    IsBusy = true;
                    await DoCancelScriptAsync();
                    // The event is published only after the service call succeeds, and before the
                    // page is left.
                    _eventAggregator.GetEvent<ScriptCancelledEvent>().Publish();
                    await _navigationService.GoBackAsync();
                }
                catch (Exception e)
                {
                    await _dialogService.DisplayAlertAsync("General meds script cancellation error. Please try again.", e.Message, "OK");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        private bool CanCancelScript()
        {
            // Whole-script cancel is offered only for scripts with no medications; scripts with
            // medications go through CancelAllMeds instead. The comparison with true treats a null
            // User as having no permission.
            return this.User?.Permissions.CanCancelGeneralScripts == true && this.Script != null && !this.Script.IsCancelled
                && this.Script.Medications.Count == 0;
        }

        /// <summary>
        /// Cancels all meds within the script and then cancels the script.
        /// </summary>
        private async void CancelAllMeds()
        {
            if (await _dialogService.DisplayAlertAsync("Cancel all medications", "Are you sure you wish to cancel all medications?", "Yes", "No"))
            {
                try
                {
                    IsBusy = true;
                    // Every medication gets the first cancel type from the service's list. If that
                    // list is empty, no medication is flagged here, but the script cancel request
                    // is still sent.
                    var retrievedGeneralScriptCancelTypeList = _scriptService.GetGeneralScriptCancelTypeList();
                    GeneralScriptCancelType cancelType = retrievedGeneralScriptCancelTypeList.Result.FirstOrDefault();
                    if (cancelType != null)
                    {
                        foreach (GeneralScriptMedicationModel medication in this.Script.Medications)
                        {
                            // Already-cancelled medications keep their existing date and type.
                            // IsCancelling marks the medications this attempt changed, and both
                            // CreateCancelScriptModel and the catch block select by it.
                            if (!medication.IsCancelled)
                            {
                                medication.IsCancelled = true;
                                medication.IsCancelling = true;
                                medication.CancelDate = DateTime.Now;
                                medication.CancelTypeId = cancelType.CancelTypeId;
                            }
                        }
                    }
                    await DoCancelScriptAsync();
                    _eventAggregator.GetEvent<ScriptCancelledEvent>().Publish();
                    await _navigationService.GoBackAsync();
                }
                catch (Exception e)
                {
                    // The medications marked above are active again, so the cancel can be retried.
                    foreach (GeneralScriptMedicationModel medication in this.Script.Medications.Where(o => o.IsCancelling))
                    {
                        medication.IsCancelled = false;
                        medication.IsCancelling = false;
                    }
                    await _dialogService.DisplayAlertAsync("General meds script cancellation error. Please try again.", e.Message, "OK");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        private bool CanCancelAllMeds()
        {
            // Requires permission, a saved script (Id above zero) that is not cancelled, and at
            // least one medication.
            if (this.User?.Permissions.CanCancelGeneralScripts == true && this.Script != null && this.Script.Id > 0 && 
                this.Script.Medications.Count > 0 && !this.Script.IsCancelled)
            {
                var cancelledMedications = this.Script.Medications.Where(o => o.IsCancelled).ToList();

                //check if cancelled medications is less than total medications
                if (cancelledMedications.Count < this.Script.Medications.Count)
                {
                    // A medication counts as unended when its end date is today or later, compared
                    // by date only. Example: ending today gives 0 days and qualifies; ending
                    // yesterday gives -1 and does not.
                    var unendedMedications = this.Script.Medications.Where(o => (o.EndDate.Date - System.DateTime.Now.Date).Days >= 0).ToList();

                    //check if there is at least 1 medication that has not yet ended
                    if (unendedMedications.Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Script.IsCancelled is set only after the service call succeeds, so a failed cancel
        /// leaves the script cancellable.
        /// </summary>
        private async Task DoCancelScriptAsync()
        {
            var model = CreateCancelScriptModel();
            await _scriptService.CancelGeneralMedsScript(Patient.Id, Script.Id, model);
            Script.IsCancelled = true;
            await Task.Delay(500);
        }

        private GeneralScriptCancelModel CreateCancelScriptModel()
        {
            // The request-level CancelDate is the current time. Each flagged medication keeps its
            // own CancelDate and falls back to now when it has none.
            return new GeneralScriptCancelModel
            {
                CancelDate = DateTime.Now,
                MedicationCancellations = Script.Medications
                    .Where(medication => medication.IsCancelling)
                    .Select(medication => new GeneralScriptMedicationCancelModel
                    {
                        Id = medication.Id,
                        CancelDate =  medication.CancelDate ?? DateTime.Now,
                        CancelTypeId = medication.CancelTypeId
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Validates to see if a new script that can be made from the current script is request.
        /// If it is not a comment based script, then show an alert and let user know that it 
        /// will create a comment based script. Allow user to cancel that operation and stay on the script.
        /// </summary>
        private async Task<bool> Validate()
        {
            // Comment-based scripts proceed without a prompt. Medication-based ones need the
            // user's explicit "Yes".
            if (!Script.IsCommentBased)
            {
                if (!await _dialogService.DisplayAlertAsync("Script warning", "This will create a comment-based script from a medication-based script. Do you wish to continue?", "Yes", "No"))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

    }
}
