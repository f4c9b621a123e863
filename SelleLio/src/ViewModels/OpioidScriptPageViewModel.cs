/*
 * Serves as the base for opioid script detail pages. It adds a cancel command and runs fax and
 * remote print as guarded flows around the subclass hooks DoFax and DoPrint. For a script
 * associated with other scripts, the user first chooses between sending this script only and
 * sending a multi-pharmacy script. Each flow sets IsBusy, calls its hook, and reports any
 * exception in an alert.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public abstract class OpioidScriptPageViewModel : ScriptPageViewModel
    {
        public DelegateCommand CancelScriptCommand { get; private set; }

        public OpioidScriptPageViewModel(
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
            // The command is enabled only when CanCancelScript allows it, and OnModelChanged
            // re-queries it whenever Model changes.
            CancelScriptCommand = new DelegateCommand(CancelScript, CanCancelScript);
        }

        protected override void OnModelChanged()
        {
            base.OnModelChanged();
            CancelScriptCommand.RaiseCanExecuteChanged();
        }

        protected abstract override Task<byte[]> DoLoadSignature(ScriptModel scriptModel);

        protected bool CanCancelScript()
        {
            // Casts Model to OpioidScriptModel, so a Model of another type throws here; otherwise
            // it requires a cancellable script and no operation in progress.
            return Model != null && !IsBusy && ((OpioidScriptModel)Model).IsCancellable;
        }

        protected abstract void CancelScript();

        /// <summary>
        /// Because the method is async void, every exception is caught inside and nothing reaches
        /// the command's caller.
        /// </summary>
        protected override async void FaxScript()
        {
            try
            {
                IsBusy = true;

                var faxAssociatedScripts = false;

                if (((OpioidScriptModel)Model).IsAssociatedWithOtherScripts)
                {
                    var faxType = await _dialogService.DisplayActionSheetAsync("Fax Options:", "Cancel", null, new string[] { "Fax This Script Only", "Fax As A Multi-Pharmacy Script" });
                    // Computed before the cancel check; only the exact multi-pharmacy label sends
                    // associated scripts, so "Fax This Script Only" gives false.
                    faxAssociatedScripts = faxType == "Fax As A Multi-Pharmacy Script";
                    // Cancel, or closing the sheet, faxes nothing.
                    if (faxType == "Cancel" || faxType == null)
                    {
                        // Returning inside try still runs finally, so IsBusy is cleared after a
                        // cancelled choice.
                        return;
                    }
                }

                await DoFax(faxAssociatedScripts);
                // Keeps IsBusy true for half a second after the fax completes, so busy-gated
                // commands stay disabled for that time.
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Script fax error", e.Message, "OK");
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

                var printAssociatedScripts = false;

                // Mirrors FaxScript: an unassociated script prints with false and no prompt, and a
                // DoPrint exception is shown as a remote print error.
                if (((OpioidScriptModel)Model).IsAssociatedWithOtherScripts)
                {
                    var printType = await _dialogService.DisplayActionSheetAsync("Print Options:", "Cancel", null, new string[] { "Remote Print This Script Only", "Remote Print As A Multi-Pharmacy Script" });
                    printAssociatedScripts = printType == "Remote Print As A Multi-Pharmacy Script";
                    // Cancel, or closing the sheet, prints nothing.
                    if (printType == "Cancel" || printType == null)
                    {
                        return;
                    }
                }

                await DoPrint(printAssociatedScripts);
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Script remote print error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected abstract Task DoPrint(bool printAssociatedScripts);
        protected abstract Task DoFax(bool faxAssociatedScripts);
    }
}
