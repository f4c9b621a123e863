/*
 * Runs the signed-script actions for a cannabinoid script. Autosign, fax and remote print each
 * call the matching script service method first, and only then call the base
 * SignScriptPageViewModel method. That base method marks the model signed or raises PrintCount,
 * and publishes the event. The script arrives under the same model parameter the base reads, so
 * Script holds that value typed as a cannabinoid script while the base's Model decides which
 * commands are enabled. Each action sets IsBusy for its whole length, which through the base
 * disables every command, and any failure is shown as an alert.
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
    public class SignCannabinoidScriptPageViewModel : SignScriptPageViewModel
    {
        private UnsignedCannabinoidScriptModel _script;

        public UnsignedCannabinoidScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public SignCannabinoidScriptPageViewModel(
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

            // The base has already read this key into Model; this keeps a cannabinoid-typed view
            // of the same value for the service calls.
            if (parameters.GetValue<UnsignedCannabinoidScriptModel>(ModelParamName) != null)
            {
                this.Script = parameters.GetValue<UnsignedCannabinoidScriptModel>(ModelParamName);
            }
        }

        protected override async void Autosign()
        {
            try
            {
                IsBusy = true;

                // If the service call throws, the catch skips base.Autosign, so the model stays
                // unsigned and no signed event is published.
                await _scriptService.AutosignCannabinoidScript(Script);

                base.Autosign();
                // Keeps IsBusy true for another half second, so the commands stay disabled that
                // long after the action.
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Cannabinoid script autosign error", e.Message, "OK");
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

                await _scriptService.FaxCannabinoidScript(Script.Patient.Id, Script.Id);

                // The fax is counted only after the service call returns. The toast below is
                // awaited, so the busy state lasts until its alert is dismissed.
                base.FaxScript();

                var message = $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);

                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Cannabinoid script fax error", e.Message, "OK");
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

                await _scriptService.PrintCannabinoidScript(Script.Patient.Id, Script.Id);

                base.PrintScript();

                var message = $"The script {Script.ScriptKey} has been remote printed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);

                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Cannabinoid script remote print error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
