/*
 * Methadone version of the opioid script cancellation page: it fills the form from the script
 * service's methadone cancellation info and, once the user confirms, sends the cancellation to the
 * service before handing over to the base class. Both steps set IsBusy, show any exception's
 * message in an alert and clear IsBusy in finally.
 */
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class CancelMethadoneScriptPageViewModel : CancelOpioidScriptPageViewModel
    {
        public CancelMethadoneScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator)
            : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
        }

        /// <summary>
        /// Empty body: nothing is loaded on arrival, and the base OnNavigatedTo is not called.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        protected async override Task Prefill()
        {
            try
            {
                IsBusy = true;
                // The as cast gives null when ScriptModel is not a MethadoneScriptModel, and that
                // null is passed to the service.
                DoPrefill(await _scriptService.GetCancelMethadoneScriptInfo(Patient, ScriptModel as MethadoneScriptModel));
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Methadone script cancellation error", e.Message, "OK");
            }
            finally { IsBusy = false; }
        }

        protected override async void CancelScript()
        {
            try
            {
                if (await _dialogService.DisplayAlertAsync("DrataLor", "Are you sure you want to cancel this script?",
                    "Yes", "No"))
                {
                    IsBusy = true;

                    var cancelModel = CreateCancelScriptModel();

                    // If this call throws, the catch block takes over, so IsCancelled stays
                    // unchanged and base.CancelScript is skipped.
                    await _scriptService.CancelMethadoneScript(Patient.Id, ScriptModel.Id, cancelModel);

                    ScriptModel.IsCancelled = true;
                    base.CancelScript();

                    await Task.Delay(500);
                }
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Methadone script cancellation error", e.Message, "OK");
            }
            finally { IsBusy = false; }
        }
    }
}
