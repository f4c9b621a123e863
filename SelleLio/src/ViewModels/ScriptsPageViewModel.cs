/*
 * Abstract base for a tab that lists a patient's scripts. The list loads lazily: _isLoaded is
 * cleared when the patient changes, when initialization passes a patient, or when a faxed, printed
 * or cancelled script event arrives, and the next tab selection then reloads through LoadScripts.
 * Subclasses fill Scripts in DoLoadScripts and open a row in OpenScript. Two shared marker rows
 * stand for an empty list and a failed load, and the commands refuse them. IsBusy and IsRefreshing
 * both re-query every command.
 */
using System;
using System.Collections.ObjectModel;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace SelleLio.ViewModels
{
    public abstract class ScriptsPageViewModel: BaseTabViewModel
    {
        public const string ModelParamName = "model";
        

        protected readonly IScriptService _scriptService;

        /// <summary>
        /// These instances are shared across all subclasses and compared by reference, so the rows
        /// added to Scripts must be these exact instances.
        /// </summary>
        protected static readonly ScriptModel NoScripts = new NoScriptDummyModel();
        protected static readonly ScriptModel ErrorLoadingScripts = new ErrorScriptDummyModel();

        private PatientModel _patientModel;

        public PatientModel Patient
        {
            get { return _patientModel; }
            set
            {
                // The callback runs only when a different patient is set.
                SetProperty(ref _patientModel, value, OnPatientChanged);
            }
        }

        private void OnPatientChanged()
        {
            _isLoaded = false;
        }

        /// <summary>
        /// False means Scripts is stale; it becomes true only after a LoadScripts that succeeds.
        /// </summary>
        protected bool _isLoaded = false;

        /// <summary>
        /// LoadAll sets this and Refresh clears it before their reloads.
        /// </summary>
        protected bool _includeAll = false;

        private bool _isRefreshing = false;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value, OnIsRefreshingChanged); }
        }

        private readonly IUserService _userService;

        private UserModel _user;

        public UserModel User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        public DelegateCommand<ScriptModel> ShowScriptCommand { get; private set; }

        public DelegateCommand RefreshCommand { get; private set; }

        public DelegateCommand LoadAllScriptsCommand { get; private set; }

        public ObservableCollection<ScriptModel> Scripts { get; } = new ObservableCollection<ScriptModel>();

        public ScriptsPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IScriptService scriptService, IUserService userService, IEventAggregator eventAggregator) : base(navigationService, dialogService, activityLogger)
        {
            _scriptService = scriptService;
            _userService = userService;

            ShowScriptCommand = new DelegateCommand<ScriptModel>(ShowScript, CanShowScript);
            RefreshCommand = new DelegateCommand(Refresh, CanRefresh);
            LoadAllScriptsCommand = new DelegateCommand(LoadAll, CanLoadAll);

            // Each of these events only marks the list stale; the reload waits for the next tab
            // selection.
            eventAggregator.GetEvent<ScriptFaxedEvent>().Subscribe(OnScriptChanged);
            eventAggregator.GetEvent<ScriptPrintedEvent>().Subscribe(OnScriptChanged);
            eventAggregator.GetEvent<ScriptCancelledEvent>().Subscribe(OnScriptChanged);
        }

        private void OnScriptChanged()
        {
            _isLoaded = false;
        }

        public override async System.Threading.Tasks.Task InitializeAsync(INavigationParameters parameters)
        {
            await  base.InitializeAsync(parameters);

            User = await _userService.GetLoggedInUser();

            // The patient arrives under ModelParamName. _isLoaded is cleared explicitly because
            // the Patient setter's callback does not run when the same patient is passed again.
            PatientModel patientModel = parameters.GetValue<PatientModel>(ModelParamName);
            if( patientModel != null )
            {
                Patient = patientModel;
                _isLoaded = false;
            }
     
        }

        protected override async void OnTabSelected()
        {
            // The load is skipped when the list is current or another load is already running.
            if (!_isLoaded && !IsBusy)
            {
                await LoadScripts();
            }
        }

        protected async System.Threading.Tasks.Task LoadScripts()
        {
            try
            {
                IsBusy = true;
                await DoLoadScripts();
                // This line is reached only when DoLoadScripts finishes without throwing, so a
                // failed load is retried on the next tab selection.
                _isLoaded = true;
            }
            catch (Exception)
            {
                // On failure the list shows only the error marker row.
                Scripts.Clear();
                Scripts.Add(ErrorLoadingScripts);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected abstract System.Threading.Tasks.Task DoLoadScripts();


        private void ShowScript(ScriptModel model)
        {
            OpenScript(model);
        }

        private bool CanShowScript(ScriptModel model)
        {
            // Marker rows cannot be opened; the comparison is by reference.
            return model != NoScripts && model != ErrorLoadingScripts && !IsBusy;
        }

        /// <summary>
        /// Pull-to-refresh goes back to the default scope by clearing _includeAll. It does not
        /// update _isLoaded, and an error shows the error row, as LoadScripts does.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                IsRefreshing = true;
                _includeAll = false;
                await DoLoadScripts();
            }
            catch (Exception)
            {
                Scripts.Clear();
                Scripts.Add(ErrorLoadingScripts);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private bool CanRefresh()
        {
            // Refresh and LoadAll share this guard, so neither can start while the other or a tab
            // load is running.
            return !IsBusy && !IsRefreshing;
        }

        private bool CanLoadAll()
        {
            return !IsBusy && !IsRefreshing;
        }

        /// <summary>
        /// Sets busy before LoadScripts, whose finally already clears it, so the half-second delay
        /// that follows does not keep the commands disabled.
        /// </summary>
        private async void LoadAll()
        {
            IsBusy = true;
            _includeAll = true;
            await LoadScripts();
            await System.Threading.Tasks.Task.Delay(500);
            IsBusy = false;
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            UpdateCommands();
        }

        private void OnIsRefreshingChanged()
        {
            UpdateCommands();
        }

        /// <summary>
        /// This is virtual so subclasses can add their own commands. An override that skips the
        /// base call leaves these three commands stale.
        /// </summary>
        protected virtual void UpdateCommands()
        {
            ShowScriptCommand.RaiseCanExecuteChanged();
            LoadAllScriptsCommand.RaiseCanExecuteChanged();
            RefreshCommand.RaiseCanExecuteChanged();
        }

        protected abstract void OpenScript(ScriptModel model);

        /// <summary>
        /// Marker row for an empty list; it differs from a plain ScriptModel only in its text.
        /// </summary>
        private class NoScriptDummyModel : ScriptModel
        {
            public override String Overview => "The patient has no scripts";

            public override String Details => "You can add a script";
        }

        private class ErrorScriptDummyModel : ScriptModel
        {
            public override String Overview => "Error loading scripts.";

            public override String Details => "Please try again.";
        }
    }
}
