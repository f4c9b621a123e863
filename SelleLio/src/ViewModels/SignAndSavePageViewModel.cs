/*
 * Turns a drawn signature into a signed script. Save reads the signature bytes through the
 * SignatureFromStream delegate inherited from SignaturePageViewModel and sends them, with the
 * model, to the script service call that matches Model.Type. It then announces the change and goes
 * back. The model arrives under the "model" key, which is the key SignScriptPageViewModel.Sign
 * uses when it opens this page. The inherited SaveCommand is built on the virtual Save, so the
 * command runs this override rather than the base Save that returns the signature as a navigation
 * parameter.
 */
using System;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
using SelleLio.Models;
using SelleLio.Helpers;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class SignAndSavePageViewModel : SignaturePageViewModel
    {
        private readonly IScriptService _scriptService;
        private readonly IEventAggregator _eventAggregator;

        private UnsignedScriptModel _model;

        public UnsignedScriptModel Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }

        public SignAndSavePageViewModel(
            INavigationService navigationService, 
            IPageDialogService dialogService, 
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator) 
            : base(navigationService, dialogService, activityLogger, scriptService)
        {
            _scriptService = scriptService;
            _eventAggregator = eventAggregator;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The model is replaced only when the key is present, so coming back to this page from
            // another keeps the model it already holds.
            if (parameters.ContainsKey("model"))
            {
                Model = parameters.GetValue<UnsignedScriptModel>("model");
            }
        }

        public async override void Save()
        {
            try
            {
                IsBusy = true;

                Signature = await SignatureFromStream();

                // Each drug type has its own signing call. A type outside these four reaches the
                // default, whose NotImplementedException is caught below and shown as an alert, so
                // nothing is signed or published.
                switch (Model.Type)
                {
                    case ScriptDrugType.Methadone:
                        await _scriptService.SignMethadoneScript(Model, Signature);
                        break;
                    case ScriptDrugType.Suboxone:
                        await _scriptService.SignSuboxoneScript(Model, Signature);
                        break;
                    case ScriptDrugType.General:
                        await _scriptService.SignGeneralScript(Model, Signature);
                        break;
                    case ScriptDrugType.Cannabinoid:
                        await _scriptService.SignCannabinoidScript(Model, Signature);
                        break;

                    default:
                        throw new NotImplementedException();
                }

                // alert other views of the signed update
                _eventAggregator.GetEvent<ScriptSignedEvent>().Publish();
                // The sign page passed this model in its parameters. When this page goes back with
                // no parameters, the sign page's OnNavigatedTo checks Model.IsSigned to mark the
                // associated scripts signed.
                Model.IsSigned = true;

                await _navigationService.GoBackAsync(null, true, true);
                await System.Threading.Tasks.Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Script signing error", e.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
