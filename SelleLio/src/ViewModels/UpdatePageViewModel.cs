/*
 * View model for an update page with one command, which sends the user to the store through the
 * IUpdateChecker dependency service.
 */
using SelleLio.DependencyServices;
using SelleLio.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public class UpdatePageViewModel : BaseViewModel
    {
        public DelegateCommand UpdateCommand { get; private set; }

        public UpdatePageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger)
            : base(navigationService, dialogService, activityLogger)
        {
            // CanUpdate always returns true, so the command is always enabled.
            UpdateCommand = new DelegateCommand(Update, CanUpdate);
        }

        private bool CanUpdate()
        {
            return true;
        }

        private async void Update()
        {
            // The update checker is looked up from DependencyService each time the command runs.
            await DependencyService.Get<IUpdateChecker>().GoToStore();
        }
    }
}
