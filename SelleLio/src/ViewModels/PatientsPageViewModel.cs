using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// The tablet layout: patient search as master, the patient's workspace as detail.
    /// </summary>
    public class PatientsPageViewModel : BaseViewModel
    {
        public DelegateCommand ShowSettingsCommand { get; }

        public PatientsPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger)
            : base(navigationService, dialogService, activityLogger)
        {
            ShowSettingsCommand = new DelegateCommand(ShowSettings, () => true);
        }

        /// <summary>
        /// Nothing wraps this page in a navigation page, so settings open modally.
        /// </summary>
        private async void ShowSettings()
        {
            await _navigationService.NavigateAsync("Navigation/Settings",
                new NavigationParameters { { SettingsPageViewModel.ModalParamName, true } }, useModalNavigation: true);
        }
    }
}
