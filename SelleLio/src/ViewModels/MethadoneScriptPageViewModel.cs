/*
 * Backs the methadone script detail page by keeping the MethadoneScriptModel passed in navigation
 * and supplying the methadone steps that the opioid base class calls for signature, cancel, fax
 * and print. Fax and print each call the script service, show a toast and publish an event. Cancel
 * goes back carrying the script, so the list page can open the cancellation flow.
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
    internal class MethadoneScriptPageViewModel : OpioidScriptPageViewModel
    {
        private MethadoneScriptModel _script;

        public MethadoneScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public MethadoneScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator) : base(
                navigationService,
                dialogService,
                activityLogger,
                scriptService,
                eventAggregator)
        {
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            Script = parameters.GetValue<MethadoneScriptModel>(ModelParamName);
        }

        protected override async Task<byte[]> DoLoadSignature(ScriptModel scriptModel)
        {
           // The cast assumes the script model is an OpioidScriptModel; any other type throws
           // InvalidCastException.
           return await _scriptService.GetMethadoneScriptSignature(Patient, (OpioidScriptModel)scriptModel);
        }

        protected override async void CancelScript()
        {
            IsBusy = true;

            // OpioidScriptsPageViewModel.OnNavigatedTo looks for ShouldCancel and, since Script is
            // a MethadoneScriptModel, opens the methadone cancel page with it.
            var parameters = new NavigationParameters
            {
                { "ShouldCancel", true},
                { "ScriptModel", Script },
            };

            await _navigationService.GoBackAsync(parameters, true);
            // IsBusy stays true for half a second after going back, so commands gated on IsBusy
            // stay disabled for that time.
            await Task.Delay(500);

            IsBusy = false;
        }

        protected override async Task DoFax(bool faxAssociatedScripts)
        {
            await _scriptService.FaxMethadoneScript(Patient.Id, Script.Id, faxAssociatedScripts);
            var message = faxAssociatedScripts ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been faxed" : $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
            await ToastNotification("DrataLor", message);

            // Reached only if the fax call and the toast succeed; a thrown fax error skips both
            // and FaxScript shows it in an alert.
            _eventAggregator.GetEvent<ScriptFaxedEvent>().Publish();
        }

        protected override async Task DoPrint(bool printAssociatedScripts)
        {
            await _scriptService.PrintMethadoneScript(Patient.Id, Script.Id, printAssociatedScripts);
            var message = printAssociatedScripts ? $"The multi pharmacy script {Script.ScriptKey} and all related scripts have been printed remotely" : $"The script {Script.ScriptKey} has been printed remotely to {Script.Pharmacy.Name}";
            await ToastNotification("DrataLor", message);

            _eventAggregator.GetEvent<ScriptPrintedEvent>().Publish();
        }
    }
}
