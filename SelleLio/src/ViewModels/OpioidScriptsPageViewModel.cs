/*
 * Drives the patient's opioid script list. It loads scripts from the script service behind a
 * placeholder row, opens methadone or suboxone detail pages, and starts the pages for new scripts.
 * When a detail page goes back with ShouldCancel, OnNavigatedTo forwards the returned script to
 * the matching cancel page. The loaded flag, the include-all flag and the NoScripts row are
 * inherited from ScriptsPageViewModel.
 */
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Infrastructure.Enums;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class OpioidScriptsPageViewModel : ScriptsPageViewModel
    {
        /// <summary>
        /// One placeholder is shared by every instance and shown only while GetOpioidScripts is
        /// awaited.
        /// </summary>
        private static readonly OpioidScriptModel LoadingScripts = new DummyOpioidScriptModel();

        public DelegateCommand AddMethadoneScriptCommand { get; private set; }
        public DelegateCommand AddSuboxoneScriptCommand { get; private set; }

        public OpioidScriptsPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IUserService userService,
            IEventAggregator eventAggregator) : base(
                navigationService,
                dialogService,
                activityLogger,
                scriptService, 
                userService,
                eventAggregator)
        {
            AddMethadoneScriptCommand = new DelegateCommand(AddMethadoneScript, CanAddMethadoneScript);
            AddSuboxoneScriptCommand = new DelegateCommand(AddSuboxoneScript, CanAddSuboxoneScript);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A "reload" value of true forces a reload by clearing _isLoaded, false marks the list
            // loaded, and an absent key leaves the flag unchanged.
            if (parameters.ContainsKey("reload"))
            {
                _isLoaded = !parameters.GetValue<bool>("reload");
            }

            // The load is skipped while busy, so navigation that arrives during another operation
            // does not start a second load.
            if (!_isLoaded && !IsBusy)
            {
                await LoadScripts();
            }

            // MethadoneScriptPageViewModel.CancelScript sets this when it goes back, so the cancel
            // flow is opened from the list page rather than the detail page.
            if (parameters.ContainsKey("ShouldCancel"))
            {
                IsBusy = true;

                var model = parameters.GetValue<OpioidScriptModel>("ScriptModel");

                var navigationParams = new NavigationParameters
                {
                    { "Patient", Patient },
                    { "ScriptModel", model }
                };

                // Only a MethadoneScriptModel goes to the methadone cancel page; any other model,
                // including null, goes to the suboxone one.
                if (model is MethadoneScriptModel)
                {
                    await _navigationService.NavigateAsync("Navigation/CancelMethadoneScript", navigationParams, true);
                }
                else
                {
                    await _navigationService.NavigateAsync("Navigation/CancelSuboxoneScript", navigationParams, true);
                }

                await Task.Delay(500);
                IsBusy = false;
            }
        }

        protected override async Task DoLoadScripts()
        {
            // The placeholder replaces the old rows while the request runs. An exception from
            // GetOpioidScripts is not caught here, so Scripts still holds only the placeholder
            // when it propagates.
            Scripts.Clear();

            Scripts.Add(LoadingScripts);

            var scripts = await _scriptService.GetOpioidScripts(Patient, _includeAll);

            Scripts.Clear();

            // An empty result shows the NoScripts row instead of an empty list.
            if (scripts.Any())
            {
                Scripts.AddRange(scripts);
            }
            else
            {
                Scripts.Add(NoScripts);
            }
        }

        private async void AddMethadoneScript()
        {
            IsBusy = true;

            var navigationParams = new NavigationParameters
            {
                { "patient", Patient }
            };

            await _navigationService.NavigateAsync("Navigation/CreateMethadoneScript", navigationParams, true);
            await Task.Delay(500);

            IsBusy = false;
        }

        private bool CanAddMethadoneScript()
        {
            // Adding a script needs an active patient and no load, refresh or navigation in
            // progress.
            return !IsBusy && !IsRefreshing && Patient != null && Patient.IsActive;
        }

        private async void AddSuboxoneScript()
        {
            IsBusy = true;

            var navigationParams = new NavigationParameters
            {
                { "patient", Patient }
            };

            await _navigationService.NavigateAsync("Navigation/CreateSuboxoneScript", navigationParams, true);
            await Task.Delay(500);

            IsBusy = false;
        }

        private bool CanAddSuboxoneScript()
        {
            return !IsBusy && !IsRefreshing && Patient != null && Patient.IsActive;
        }

        protected override async void OpenScript(ScriptModel model)
        {
            IsBusy = true;

            var navigationParams = new NavigationParameters
            {
                { ModelParamName, model },
                { "patient", Patient }
            };

            // Any type other than Methadone is logged and opened as a suboxone script.
            if (model.Type == ScriptDrugType.Methadone)
            {
                // The view is logged before navigating, using the script's Id and the patient's
                // Id.
                await _activityLogger.LogActivity(DrataLorObjectName.MethadoneScript, DrataLorObjectAction.View, model.Id, Patient.Id, "");
                await _navigationService.NavigateAsync("Navigation/MethadoneScriptDetails", navigationParams, true);
            }
            else
            {
                await _activityLogger.LogActivity(DrataLorObjectName.SuboxoneScript, DrataLorObjectAction.View, model.Id, Patient.Id, "");
                await _navigationService.NavigateAsync("Navigation/SuboxoneScriptDetails", navigationParams, true);
            }


            await Task.Delay(500);
            IsBusy = false;
        }

        /// <summary>
        /// Extends the base refresh of command states with the two add commands, whose CanExecute
        /// depends on IsBusy, IsRefreshing and Patient.
        /// </summary>
        protected override void UpdateCommands()
        {
            base.UpdateCommands();
            AddMethadoneScriptCommand.RaiseCanExecuteChanged();
            AddSuboxoneScriptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A placeholder row whose Overview and Details are fixed loading text.
        /// </summary>
        private class DummyOpioidScriptModel : MethadoneScriptModel
        {
            public override string Overview => "Loading the patient's opioid scripts";
            public override string Details => "Please wait...";
        }
    }
}
