/*
 * Supplies the Suboxone-specific steps for an opioid script page based on
 * OpioidScriptPageViewModel. These are loading the stored signature, cancelling the script, and
 * faxing or remote printing it. The script is read in InitializeAsync from the model parameter,
 * and the patient id comes from the inherited Patient rather than from the script. Unlike the
 * signing pages, DoFax and DoPrint here publish the faxed or printed event themselves and have no
 * catch, so any failure reaches the caller.
 */
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    internal class SuboxoneScriptPageViewModel : OpioidScriptPageViewModel
    {
        private SuboxoneScriptModel _script;

        public SuboxoneScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public SuboxoneScriptPageViewModel(
            INavigationService navigationService, 
            IPageDialogService dialogService, 
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator) 
            : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
        }

        public async override Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            Script = parameters.GetValue<SuboxoneScriptModel>(ModelParamName);
        }

        protected override async Task<byte[]> DoLoadSignature(ScriptModel scriptModel)
        {
            // The cast throws InvalidCastException at runtime unless the instance is an
            // OpioidScriptModel.
            return await _scriptService.GetSuboxoneScriptSignature(Patient, (OpioidScriptModel)scriptModel);
        }

        protected override async void CancelScript()
        {
            IsBusy = true;

            // The previous page receives ShouldCancel and the script under ScriptModel; this page
            // makes no cancel call to the script service itself.
            var navigationParams = new NavigationParameters {
                { "ShouldCancel", true },
                { "ScriptModel", Script }
            };

            await _navigationService.GoBackAsync(navigationParams, true, true);
            // IsBusy stays true for half a second after going back.
            await Task.Delay(500);

            IsBusy = false;
        }

        protected override async Task DoFax(bool faxAssociatedScripts)
        {
            await _scriptService.FaxSuboxoneScript(Patient.Id, Script.Id, faxAssociatedScripts);

            var message = faxAssociatedScripts
                ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been faxed"
                : $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
            await ToastNotification("DrataLor", message);

            // The event is published only after the service call and the awaited toast both
            // succeed.
            _eventAggregator.GetEvent<ScriptFaxedEvent>().Publish();
        }

        protected override async Task DoPrint(bool printAssociatedScripts)
        {
            await _scriptService.PrintSuboxoneScript(Patient.Id, Script.Id, printAssociatedScripts);

            var message = printAssociatedScripts
                ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been printed remotely"
                : $"The script {Script.ScriptKey} has been printed remotely to {Script.Pharmacy.Name}";
            await ToastNotification("DrataLor", message);

            // This follows the same order as DoFax: a failed print call throws before the event is
            // published.
            _eventAggregator.GetEvent<ScriptPrintedEvent>().Publish();
        }
    }
}
