/*
 * Supplies the methadone-specific service calls for the opioid signing page. Autosign signs
 * through the service before the base marks the model and its associated scripts signed. DoFax and
 * DoPrint are the steps SignOpioidScriptPageViewModel runs once its action sheet has chosen
 * between this script alone and the multi-pharmacy set. Both show their own error alert and
 * rethrow, so the opioid base skips counting the fax or print. The script comes from the base's
 * model parameter and is kept typed as a methadone script for the service calls.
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
    public class SignMethadoneScriptPageViewModel : SignOpioidScriptPageViewModel
    {
        private UnsignedMethadoneScriptModel _script;

        public UnsignedMethadoneScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public SignMethadoneScriptPageViewModel(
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

            if (parameters.GetValue<UnsignedMethadoneScriptModel>(ModelParamName) != null)
            {
                this.Script = parameters.GetValue<UnsignedMethadoneScriptModel>(ModelParamName);
            }
        }

        protected override async void Autosign()
        {
            try
            {
                IsBusy = true;

                await _scriptService.AutosignMethadoneScript(Script);

                base.Autosign();
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Methadone script autosign error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async Task DoFax(bool faxAssociatedScripts)
        {
            try
            {
                // The flag is passed through to the service and also picks the toast text below.
                await _scriptService.FaxMethadoneScript(Script.Patient.Id, Script.Id, faxAssociatedScripts);

                // With the flag true, the message speaks of all related scripts and names no
                // pharmacy; with false, it names Script.Pharmacy.Name.
                var message = faxAssociatedScripts
                    ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been faxed"
                    : $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Methadone script fax error", e.Message, "OK");
                // Rethrowing lets the opioid FaxScript skip base.FaxScript, so PrintCount and the
                // faxed event stay unchanged.
                throw;
            }
        }

        protected override async Task DoPrint(bool printAssociatedScripts)
        {
            try
            {
                await _scriptService.PrintMethadoneScript(Script.Patient.Id, Script.Id, printAssociatedScripts);

                var message = printAssociatedScripts
                    ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been printed remotely"
                    : $"The script {Script.ScriptKey} has been printed remotely to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Methadone script remote print error", e.Message, "OK");
                // This works as on the fax path: the caller's empty catch relies on this alert,
                // and the rethrow stops the print from being counted.
                throw;
            }
        }
    }
}
