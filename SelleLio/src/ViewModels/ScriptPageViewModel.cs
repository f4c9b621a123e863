/*
 * Abstract base for a modal page that shows one script. InitializeAsync reads the patient and the
 * script from navigation parameters and titles the page with the script key. For a signed script,
 * it asks the subclass for signature bytes and turns them into an image. Setting Model re-queries
 * the print and fax commands, whose guards require a signed script, the matching print capability
 * and no busy state. Subclasses supply the signature loading and the print and fax actions.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public abstract class ScriptPageViewModel: BaseViewModel
    {
        /// <summary>
        /// These are the parameter keys the opening page must use when passing the script and the
        /// patient.
        /// </summary>
        public const string ModelParamName = "model";
        public const string PatientParamName = "patient";

        protected readonly IEventAggregator _eventAggregator;
        protected readonly IScriptService _scriptService;

        private PatientModel _patient;

        public PatientModel Patient
        {
            get { return _patient; }
            set { SetProperty(ref _patient, value); }
        }

        private ImageSource _signature;

        public ImageSource Signature
        {
            get { return _signature; }
            set { SetProperty(ref _signature, value); }
        }


        private ScriptModel _model;

        public ScriptModel Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value, OnModelChanged); }
        }

        public DelegateCommand CloseCommand { get; private set; }

        public DelegateCommand PrintScriptCommand { get; private set; }

        public DelegateCommand FaxScriptCommand { get; private set; }


        public ScriptPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IScriptService scriptService, IEventAggregator eventAggregator) : base(navigationService, dialogService, activityLogger)
        {
            _eventAggregator = eventAggregator;
            _scriptService = scriptService;

            CloseCommand = new DelegateCommand(Close, CanClose);
            PrintScriptCommand = new DelegateCommand(PrintScript, CanPrintScript);
            FaxScriptCommand = new DelegateCommand(FaxScript, CanFaxScript);
        }

        /// <summary>
        /// Shows a plain alert with an Ok button; the returned task completes when the alert is
        /// dismissed.
        /// </summary>
        protected Task ToastNotification(String title, String description)
        {
            return _dialogService.DisplayAlertAsync(title, description, "Ok");
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(PatientParamName))
                Patient = parameters.GetValue<PatientModel>(PatientParamName);

            if (parameters.ContainsKey(ModelParamName))
            {
                Model = parameters.GetValue<ScriptModel>(ModelParamName);
                // Model is set before the signature loads, so OnModelChanged has already refreshed
                // the print and fax commands by then.
                Title = Model.ScriptKey;
                // Unsigned scripts keep Signature null and skip the load.
                if (Model.IsSigned)
                {
                    await LoadSignature(Model);
                }
            }
        }


        /// <summary>
        /// SetProperty calls this only when a different script is assigned; both command guards
        /// depend on Model.
        /// </summary>
        protected virtual void OnModelChanged()
        {
            FaxScriptCommand.RaiseCanExecuteChanged();
            PrintScriptCommand.RaiseCanExecuteChanged();
        }

        protected abstract System.Threading.Tasks.Task<byte[]> DoLoadSignature(ScriptModel scriptModel);

        /// <summary>
        /// A failure from DoLoadSignature is shown as an alert and leaves Signature unchanged. The
        /// outer finally clears IsBusy even if that alert itself throws.
        /// </summary>
        private async Task LoadSignature(ScriptModel scriptModel)
        {
            try
            {
                try
                {
                    IsBusy = true;
                    byte[] bytes = await DoLoadSignature(scriptModel);
                    // The stream factory creates a fresh MemoryStream each time the image is read.
                    Signature = ImageSource.FromStream(() => new MemoryStream(bytes));
                }
                catch (Exception ex)
                {
                    await _dialogService.DisplayAlertAsync("Unable to read the script signature", ex.Message, "OK");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void Close()
        {
            await _navigationService.GoBackAsync(useModalNavigation: true);
        }

        private bool CanClose()
        {
            return !IsBusy;
        }

        protected abstract void PrintScript();

        private bool CanFaxScript()
        {
            // For example, a signed script whose PrintInfo is faxable still cannot be faxed while
            // IsBusy is true.
            return Model != null && Model.IsSigned && Model.PrintInfo.IsFaxable && !IsBusy;
        }

        private bool CanPrintScript()
        {
            return Model != null && Model.IsSigned && Model.PrintInfo.IsRemotePrintable && !IsBusy;
        }

        protected abstract void FaxScript();
    }
}
