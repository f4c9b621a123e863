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
    /// <summary>
    /// Adds a choice between this script only and all linked scripts before faxing or printing.
    /// Subclasses implement only DoFax and DoPrint.
    /// </summary>
    public abstract class SignOpioidScriptPageViewModel : SignScriptPageViewModel
    {
        public SignOpioidScriptPageViewModel(
            INavigationService navigationService, 
            IPageDialogService dialogService, 
            IActivityLogger activityLogger, 
            IScriptService scriptService,
            IEventAggregator eventAggregator) 
            : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator)
        {
        }

        protected override async void PrintScript()
        {
            try
            {
                IsBusy = true;

                var printAssociatedScripts = false;
                // Scripts not linked to others skip the prompt and send this script only.
                if (Model.IsAssociatedWithOtherScripts)
                {
                    var option = await _dialogService.DisplayActionSheetAsync(
                        "Print Options:",
                        "Cancel",
                        null,
                        "Remote Print This Script Only",
                        "Remote Print As A Multi-Pharmacy Script");
                    // Any other answer leaves the flag false. The compare must match the button
                    // text above exactly.
                    printAssociatedScripts = option == "Remote Print As A Multi-Pharmacy Script";
                    // Cancel, or closing the sheet, prints nothing.
                    if (option == "Cancel" || option == null)
                    {
                        return;
                    }
                }

                await DoPrint(printAssociatedScripts);

                // Runs after DoPrint returns: it increments PrintCount and publishes
                // ScriptPrintedEvent.
                base.PrintScript();
                await Task.Delay(500);
            }
            catch (Exception)
            {
                // DoPrint has shown the error; a failed print is not counted.
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Implementations show their own errors and then rethrow, so that a failure is not counted.
        /// </summary>
        protected abstract Task DoPrint(bool printAssociatedScripts);

        protected override async void FaxScript()
        {
            try
            {
                IsBusy = true;

                var faxAssociatedScripts = false;
                if (Model.IsAssociatedWithOtherScripts)
                {
                    var option = await _dialogService.DisplayActionSheetAsync(
                        "Fax Options:",
                        "Cancel",
                        null,
                        "Fax This Script Only",
                        "Fax As A Multi-Pharmacy Script");
                    // Any other answer leaves the flag false. The label must match the sheet
                    // button exactly.
                    faxAssociatedScripts = option == "Fax As A Multi-Pharmacy Script";
                    // Cancel, or closing the sheet, faxes nothing.
                    if (option == "Cancel" || option == null)
                    {
                        return;
                    }
                }

                await DoFax(faxAssociatedScripts);

                // Runs after DoFax returns: it increments PrintCount and publishes
                // ScriptFaxedEvent.
                base.FaxScript();
                await Task.Delay(500);
            }
            catch (Exception)
            {
                // DoFax has shown the error; a failed fax is not counted.
            }
            finally
            {
                IsBusy = false;

            }
        }

        protected abstract Task DoFax(bool faxAssociatedScripts);
    }
}
