/*
 * Drives the general-script page. Autosign, fax and remote print follow the base pattern of
 * calling the script service first and the base method after. Once a script arrives, the page also
 * loads a medication description into Details. OnNavigatedTo awaits that load, so Details fills in
 * after navigation, and a failed load shows an alert without stopping the page. Script is the
 * navigation parameter read as a general script and supplies the ids the service needs, while the
 * base's Model controls which commands can run.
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
    public class SignGeneralScriptPageViewModel : SignScriptPageViewModel
    {
        private UnsignedGeneralScriptModel _script;
        /// <summary>
        /// Starts empty, so the page binds to a string before the description has loaded or when
        /// the load fails.
        /// </summary>
        private string _details = string.Empty;

        public UnsignedGeneralScriptModel Script
        {
            get => _script;
            set => SetProperty(ref _script, value);
        }

        public string Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }

        public SignGeneralScriptPageViewModel(
            INavigationService navigationService, 
            IPageDialogService dialogService, 
            IActivityLogger activityLogger, 
            IScriptService scriptService,
            IEventAggregator eventAggregator) 
            : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetValue<UnsignedGeneralScriptModel>(ModelParamName) != null)
            {
                this.Script = parameters.GetValue<UnsignedGeneralScriptModel>(ModelParamName);
                // The load runs only when a script was passed; returning to the page without one
                // keeps the earlier Details.
                await LoadData();
            }
        }

        private async Task LoadData()
        {
            try
            {
                // Script must be set first, since this reads the patient id and script id from it.
                this.Details = await this._scriptService.GetMedicationDescriptionForScript(Script.Patient.Id, Script.Id);
            }
            catch (Exception e)
            {
                // Errors stay inside LoadData and leave Details as it was.
                await _dialogService.DisplayAlertAsync("General script details error", e.Message, "OK");
            }
        }

        protected override async void Autosign()
        {
            try
            {
                IsBusy = true;

                await _scriptService.AutosignGeneralScript(Script);

                base.Autosign();
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("General script autosign error", e.Message, "OK");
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

                // PrintCount is raised and the faxed event published only once FaxGeneralScript
                // has returned.
                base.FaxScript();

                var message = $"The script {Script.ScriptKey} has been faxed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);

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

                await _scriptService.PrintGeneralScript(Script.Patient.Id, Script.Id);

                base.PrintScript();

                var message = $"The script {Script.ScriptKey} has been remote printed to {Script.Pharmacy.Name}";
                await ToastNotification("DrataLor", message);

                // IsBusy stays true through this wait, which keeps the commands disabled half a
                // second longer.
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
    }
}
