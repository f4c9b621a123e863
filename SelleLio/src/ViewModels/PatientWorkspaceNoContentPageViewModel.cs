using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// The detail shown on tablets before a patient is picked.
    /// </summary>
    public class PatientWorkspaceNoContentPageViewModel : BaseViewModel
    {
        public string Message => "Select a patient to see their details.";

        public PatientWorkspaceNoContentPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger)
            : base(navigationService, dialogService, activityLogger)
        {
        }
    }
}
