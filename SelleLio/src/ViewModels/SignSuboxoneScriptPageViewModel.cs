/*
 * Fills in the Suboxone parts of the opioid signing page. These are the script read from the model
 * parameter as a Suboxone script, the autosign service call, and the DoFax and DoPrint steps the
 * opioid base runs after its single-or-multi-pharmacy choice. Autosign catches its own failures
 * and shows an alert, so base.Autosign runs only on success. DoFax and DoPrint also show an alert,
 * but then rethrow, because the opioid base counts the fax or print only when they complete.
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
    public class SignSuboxoneScriptPageViewModel : SignOpioidScriptPageViewModel
    {
        private UnsignedSuboxoneScriptModel _script;

        public UnsignedSuboxoneScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public SignSuboxoneScriptPageViewModel(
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

            // Model in the base already holds this parameter; Script keeps it typed for the
            // Suboxone service calls.
            if (parameters.GetValue<UnsignedSuboxoneScriptModel>(ModelParamName) != null)
            {
                this.Script = parameters.GetValue<UnsignedSuboxoneScriptModel>(ModelParamName);
            }
        }

        protected override async void Autosign()
        {
            try
            {
                IsBusy = true;

                // A failure here skips base.Autosign, which leaves the model and its associated
                // scripts unsigned.
                await _scriptService.AutosignSuboxoneScript(Script);

                base.Autosign();
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Suboxone script autosign error", e.Message, "OK");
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
                // For example, choosing the multi-pharmacy option passes true here and gives the
                // related-scripts message; the single option passes false.
                await _scriptService.FaxSuboxoneScript(Script.Patient.Id, Script.Id, faxAssociatedScripts);

                var message = faxAssociatedScripts
                    ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been faxed"
                    : $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Suboxone script fax error", e.Message, "OK");
                // Without the rethrow, the opioid FaxScript would count this failed fax.
                throw;
            }
        }

        protected override async Task DoPrint(bool printAssociatedScripts)
        {
            try
            {
                await _scriptService.PrintSuboxoneScript(Script.Patient.Id, Script.Id, printAssociatedScripts);

                var message = printAssociatedScripts
                    ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been printed remotely"
                    : $"The script {Script.ScriptKey} has been printed remotely to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Suboxone script remote print error", e.Message, "OK");
                // The opioid PrintScript relies on this rethrow to skip base.PrintScript.
                throw;
            }
        }
    }
}
