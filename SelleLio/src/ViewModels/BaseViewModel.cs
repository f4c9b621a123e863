/*
 * Shared base for the app's Prism view models. It keeps the navigation, dialog and logging
 * services passed to the constructor. It exposes a bindable Title and busy state, and supplies
 * empty navigation and initialization hooks for subclasses to override.
 */
using SelleLio.Helpers;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public class BaseViewModel : BindableBase, INavigationAware, IInitializeAsync
    {
        protected INavigationService _navigationService { get; private set; }
        protected IPageDialogService _dialogService { get; private set; }
        protected IActivityLogger _activityLogger { get; private set; }

        public BaseViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _activityLogger = activityLogger;
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            // The callback runs only on an actual change. It also raises a notification for
            // IsNotBusy, which is derived from IsBusy and has no setter of its own to notify
            // bindings.
            set { SetProperty(ref _isBusy, value, () => {
                RaisePropertyChanged("IsNotBusy");
                OnIsBusyChanged(); }); }
        }
        public bool IsNotBusy
        {
            get { return !IsBusy; }            
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        
        /// <summary>
        /// Returns an already completed task, so subclasses without async setup need not override
        /// it.
        /// </summary>
        public virtual Task InitializeAsync(INavigationParameters parameters)
        {
            return Task.FromResult(true);
        }
        #region -- Protected methods --
        protected virtual void OnIsBusyChanged()
        {
        }
        #endregion
    }
}
