/*
 * Base for the pages that sign, fax and remote print one script. OnNavigatedTo takes the model,
 * its associated scripts and an autosign permission from the navigation parameters. Five commands
 * are gated on the model's signed state, its print info and IsBusy. Derived pages override
 * Autosign, FaxScript and PrintScript to call the script service and then call these base
 * versions, which update the model, mark associated scripts signed or raise PrintCount, and
 * publish events for other views. Manual signing goes to the SignAndSave page and comes back
 * through the branch of OnNavigatedTo that has no model parameter.
 */
using System.Collections.Generic;
using System.Linq;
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
    public abstract class SignScriptPageViewModel : BaseViewModel
    {
        /// <summary>
        /// These keys are shared with the pages that open this one and with SignAndSave, which
        /// reads "model" as a literal.
        /// </summary>
        public const string ModelParamName = "model";
        public const string AssociatedScriptsParamName = "associatedScripts";
        public const string AutoSignPermissionParamName = "autosignPermission";

        private List<UnsignedScriptModel> _associatedScripts;
        private UnsignedScriptModel _model;

        private bool _isAutosignVisible;
        public bool IsAutosignVisible
        {
            get => _isAutosignVisible;
            private set => SetProperty(ref _isAutosignVisible, value);
        }

        protected readonly IEventAggregator _eventAggregator;
        protected readonly IScriptService _scriptService;

        public UnsignedScriptModel Model
        {
            get => _model;
            // SetProperty runs OnModelChanged only when the value actually changes, and that
            // refreshes every command's CanExecute.
            set => SetProperty(ref _model, value, OnModelChanged);
        }

        public DelegateCommand CloseCommand { get; private set; }
        public DelegateCommand AutosignCommand { get; private set; }
        public DelegateCommand SignCommand { get; private set; }
        public DelegateCommand PrintScriptCommand { get; private set; }
        public DelegateCommand FaxScriptCommand { get; private set; }

        public SignScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator)
            : base(navigationService, dialogService, activityLogger)
        {
            this._scriptService = scriptService;
            this._eventAggregator = eventAggregator;

            this.CloseCommand = new DelegateCommand(Close, CanClose);
            this.AutosignCommand = new DelegateCommand(Autosign, CanAutosign);
            this.SignCommand = new DelegateCommand(Sign, CanSign);
            this.PrintScriptCommand = new DelegateCommand(PrintScript, CanPrintScript);
            this.FaxScriptCommand = new DelegateCommand(FaxScript, CanFaxScript);
        }

        protected Task ToastNotification(string title, string description)
        {
            return _dialogService.DisplayAlertAsync(title, description, "Ok");
        }

        private bool CanClose()
        {
            return !IsBusy;
        }

        public async void Close()
        {
            IsBusy = true;

            await _navigationService.GoBackAsync(null, true, true);
            await Task.Delay(500);

            IsBusy = false;
        }

        protected virtual void FaxScript()
        {
            // Fax and print share one PrintCount.
            Model.PrintCount++;
            this._eventAggregator.GetEvent<ScriptFaxedEvent>().Publish();
        }

        protected virtual void PrintScript()
        {
            Model.PrintCount++;
            this._eventAggregator.GetEvent<ScriptPrintedEvent>().Publish();
        }

        private bool CanFaxScript()
        {
            // Faxing needs a signed model whose print info allows fax; a null Model disables the
            // command instead of throwing.
            return Model != null && Model.IsSigned && Model.PrintInfo.IsFaxable && !IsBusy;
        }

        private bool CanPrintScript()
        {
            return Model != null && Model.IsSigned && Model.PrintInfo.IsRemotePrintable && !IsBusy;
        }

        private async void Sign()
        {
            IsBusy = true;

            var navigationParams = new NavigationParameters { { ModelParamName, Model } };
            // The autosign option is hidden before navigating and is not recomputed on return,
            // since only the branch of OnNavigatedTo with a model parameter sets it.
            IsAutosignVisible = false;

            await _navigationService.NavigateAsync("Navigation/SignAndSave", navigationParams, true, true);
            await Task.Delay(500);

            IsBusy = false;
        }

        private bool CanSign()
        {
            return Model != null && Model.CanManualSign && !IsBusy;
        }

        protected virtual void Autosign()
        {
            Model.IsSigned = true;
            // The lambda's assignment yields true, so All never stops early and marks every
            // associated script signed.
            _associatedScripts.All(us => us.IsSigned = true);

            // The Model reference is unchanged, so SetProperty would not notify; this raises the
            // change by hand for bindings that read its members.
            RaisePropertyChanged(nameof(Model));

            OnModelChanged();
            _eventAggregator.GetEvent<ScriptSignedEvent>().Publish();
        }

        private bool CanAutosign()
        {
            return Model != null && !Model.IsSigned && Model.CanAutoSign && !IsBusy;
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();

            // Every CanX method checks IsBusy, so each busy change must refresh all five commands.
            UpdateCommands();
        }

        private void OnModelChanged()
        {
            UpdateCommands();
        }

        private void UpdateCommands()
        {
            FaxScriptCommand.RaiseCanExecuteChanged();
            PrintScriptCommand.RaiseCanExecuteChanged();
            AutosignCommand.RaiseCanExecuteChanged();
            SignCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey(ModelParamName))
            {
                Model = parameters.GetValue<UnsignedScriptModel>(ModelParamName);
                Title = Model.ScriptKey;
                _associatedScripts = parameters.GetValue<List<UnsignedScriptModel>>(AssociatedScriptsParamName);
                // Autosign is offered only with permission and while the script is unsigned; for
                // example, a signed model hides it even when the permission is true.
                this.IsAutosignVisible = parameters.GetValue<bool>(AutoSignPermissionParamName) && !Model.IsSigned;
            }
            else
            {
                // Reached when a page such as SignAndSave goes back with no parameters. If that
                // page signed the model, the associated scripts and the listeners are brought in
                // line here.
                if (Model.IsSigned)
                {
                    _associatedScripts.All(us => us.IsSigned = true);
                    _eventAggregator.GetEvent<ScriptSignedEvent>().Publish();
                }

                // Refreshes bindings and commands for changes made to Model's members while
                // another page was shown.
                RaisePropertyChanged(nameof(Model));
                OnModelChanged();
            }
        }
    }
}
