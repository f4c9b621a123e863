/*
 * Handles a comment-based script with the general-script service calls. The script is read as
 * UnsignedGeneralScriptModel, and autosign, fax and remote print go to AutosignGeneralScript,
 * FaxGeneralScript and PrintGeneralScript. Each override awaits its service call before calling
 * the base method, so the base's signed flag, PrintCount and published events change only after
 * that call returns. Model, set by the base from the same navigation parameter, decides which
 * commands are enabled. Script supplies the patient id, script id, key and pharmacy name that the
 * calls and messages use.
 */
using System;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class SignCommentBasedScriptPageViewModel : SignScriptPageViewModel
    {
        private UnsignedGeneralScriptModel _script;

        public UnsignedGeneralScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public SignCommentBasedScriptPageViewModel(
            INavigationService navigationService, 
            IPageDialogService dialogService, 
            IActivityLogger activityLogger, 
            IScriptService scriptService,
            IEventAggregator eventAggregator) 
            : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Script is set only when the parameter reads as a general script; otherwise it keeps
            // its earlier value.
            if (parameters.GetValue<UnsignedGeneralScriptModel>(ModelParamName) != null)
            {
                this.Script = parameters.GetValue<UnsignedGeneralScriptModel>(ModelParamName);
            }
        }

        protected override async void Autosign()
        {
            try
            {
                IsBusy = true;

                // Autosign sends the whole script object, while fax and print below send only the
                // patient id and the script id.
                await _scriptService.AutosignGeneralScript(Script);

                base.Autosign();
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                // The error is swallowed here after the alert, and the model stays unsigned
                // because base.Autosign above was skipped.
                await _dialogService.DisplayAlertAsync("Comment-based script autosign error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async void FaxScript()
        {
            try
            {
                IsBusy = true;

                await _scriptService.FaxGeneralScript(Script.Patient.Id, Script.Id);

                base.FaxScript();

                var message = $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);

                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Comment based script fax error", e.Message, "OK");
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

                await _scriptService.PrintGeneralScript(Script.Patient.Id, Script.Id);

                base.PrintScript();

                // For example, ScriptKey "A1" and pharmacy name "North" give "The script A1 has
                // been remote printed to North".
                var message = $"The script {Script.ScriptKey} has been remote printed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);

                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Comment based script remote pring error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
