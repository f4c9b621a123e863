/*
 * Loads a free-text description of the medication on a script from the script service and exposes
 * it to the page as Details once initialization finishes.
 */
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class MedicationBasedScriptPageViewModel : GeneralScriptPageViewModel
    {
        private string _details = string.Empty;

        public string Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }

        public MedicationBasedScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator,
            IUserService userService) : base (
                navigationService,
                dialogService,
                activityLogger,
                scriptService,
                eventAggregator,
                userService)
        {
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // LoadData reads the inherited Patient and Script, so the base initialization must
            // finish before it runs.
            await base.InitializeAsync(parameters);

            await LoadData();
        }

        private async Task LoadData()
        {
            // Assigning through the property raises change notification, so the bound view
            // updates; Details stays empty until this call returns.
            Details = await _scriptService.GetMedicationDescriptionForScript(Patient.Id, Script.Id);
        }
    }
}
