using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Events;
using SelleLio.Helpers;
using SelleLio.Infrastructure.Enums;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    using Models;

    /// <summary>
    /// View model for the general scripts list page.
    /// </summary>
    public class GeneralScriptsPageViewModel : ScriptsPageViewModel
    {
        /// <summary>
        /// The key string for the navigation parameter that indicates this is a request to 
        /// create a new script from an existing one.
        /// </summary>
        public const string NewFromParamName = "newfrom";

        /// <summary>
        /// The name of the key for the script parameter.
        /// </summary>
        public const string ScriptParamName = "script";

        /// <summary>
        /// A command for making a new general script.
        /// </summary>
        public DelegateCommand AddGeneralScriptCommand { get; private set; }

        /// <summary>
        /// Creates a new <see cref="GeneralScriptsPageViewModel"/>.
        /// </summary>
        /// <param name="navigationService">The application navigation service.</param>
        /// <param name="dialogService">The application modal dialog service.</param>
        /// <param name="activityLogger">The application activity logger.</param>
        /// <param name="scriptService">The patient script management service.</param>
        /// <param name="userService">The user management service.</param>
        /// <param name="eventAggregator">The application event aggregator.</param>
        public GeneralScriptsPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger,
            IScriptService scriptService, IUserService userService, IEventAggregator eventAggregator)
            : base(navigationService, dialogService, activityLogger, scriptService, userService, eventAggregator)
        {
            // CanAddGeneralScript reads IsBusy, IsRefreshing and Patient, so the command only
            // re-evaluates when UpdateCommands raises its change notification.
            AddGeneralScriptCommand = new DelegateCommand(AddGeneralScript, CanAddGeneralScript);

            // A script created elsewhere publishes this event, so the list reloads without the
            // user pulling to refresh.
            eventAggregator.GetEvent<GeneralScriptAddedEvent>().Subscribe(OnGeneralScriptCreated);
        }

        /// <summary>
        /// Called when a general script is created.
        /// </summary>
        private async void OnGeneralScriptCreated()
        {
            // The short pause gives the create page time to finish closing before the list is
            // rebuilt.
            await Task.Delay(500);
            await LoadScripts();
        }

        /// <inheritdoc />
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("reload"))
            {
                // A "reload" value of true marks the list as not loaded, forcing the load below;
                // false marks it loaded and skips the load.
                _isLoaded = !parameters.GetValue<bool>("reload");
            }

            // Skipping the load while busy avoids starting a second load while an earlier
            // navigation or load is still running.
            if (!_isLoaded && !IsBusy)
            {
                await LoadScripts();
            }

            // A "newfrom" request opens the create page seeded with the existing script passed
            // under the "script" key.
            if (parameters.ContainsKey(NewFromParamName))
            {
                // Holding IsBusy for the whole navigation keeps the add command disabled so a
                // second create page cannot open.
                IsBusy = true;

                GeneralScriptModel originalScript = parameters.GetValue<GeneralScriptModel>(ScriptParamName);

                NavigationParameters navParams = new NavigationParameters
                {
                    { "patient", Patient },
                    { ScriptParamName, originalScript }
                };
                await _navigationService.NavigateAsync("Navigation/CreateGeneralScript", navParams, useModalNavigation: true);
                // IsBusy is released only after the modal animation has had time to finish, so a
                // quick repeat tap is ignored.
                await Task.Delay(500);
                IsBusy = false;
            }
        }

        /// <inheritdoc />
        protected override async Task DoLoadScripts()
        {
            // The placeholder row shows while the service call is in flight, so the list is never
            // blank during a load.
            Scripts.Clear();
            Scripts.Add(LoadingScripts);

            var result = await _scriptService.GetGeneralScripts(Patient, _includeAll);

            // Clear the loading scripts dummy object.
            Scripts.Clear();

            // An empty result shows the NoScripts row instead of an empty list.
            if (result.Any())
            {
                Scripts.AddRange(result);
            }
            else
            {
                Scripts.Add(NoScripts);
            }
        }

        /// <summary>
        /// Creates a new general script.
        /// </summary>
        private async void AddGeneralScript()
        {
            // IsBusy blocks re-entry, since this async void handler can be invoked again before
            // navigation completes.
            IsBusy = true;

            NavigationParameters navParams = new NavigationParameters
            {
                { "patient", Patient }
            };
            await _navigationService.NavigateAsync("Navigation/CreateGeneralScript", navParams, useModalNavigation: true);
            await Task.Delay(500);
            IsBusy = false;
        }

        /// <summary>
        /// Determines whether the user can create a new general script.
        /// </summary>
        /// <returns>True if allowed, false otherwise.</returns>
        private bool CanAddGeneralScript()
        {
            // Scripts can only be created for a patient that is set and active, and not while a
            // load or refresh is running.
            return !IsBusy && !IsRefreshing && Patient != null && Patient.IsActive;
        }

        /// <summary>
        /// Opens the general script details page for the specified general script.
        /// </summary>
        /// <param name="model">The script to view or edit.</param>
        protected override async void OpenScript(ScriptModel model)
        {
            IsBusy = true;

            NavigationParameters navigationParams = new NavigationParameters
            {
                { ModelParamName, model },
                { "patient", Patient }
            };

            // The view is logged before navigating, so it is recorded even if the details page
            // fails to open.
            await _activityLogger.LogActivity(DrataLorObjectName.GeneralScript, DrataLorObjectAction.View, model.Id, Patient.Id);

            // Navigate to the general script details page depending whether this is a medication-based script or a comment-based script.
            if (((GeneralScriptModel)model).IsCommentBased)
            {
                await _navigationService.NavigateAsync("Navigation/CommentBasedDetails", navigationParams, useModalNavigation: true);
            }
            else
            {
                await _navigationService.NavigateAsync("Navigation/MedicationBasedDetails", navigationParams, useModalNavigation: true);
            }

            await Task.Delay(500);
            IsBusy = false;
        }

        /// <inheritdoc />
        protected override void UpdateCommands()
        {
            base.UpdateCommands();

            // The base commands are refreshed first, then the add command whose state depends on
            // the same busy flags.
            AddGeneralScriptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A dummy script to be shown during loading.
        /// </summary>
        private static readonly ScriptModel LoadingScripts = new DummyGeneralScriptModel();

        /// <summary>
        /// A dummy comment based general script for representing loading in the general script list.
        /// </summary>
        public class DummyGeneralScriptModel : GeneralScriptModel
        {
            /// <inheritdoc />
            public override string Overview => "Loading the patient's general scripts";

            /// <inheritdoc />
            public override string Details => "Please wait...";
        }
    }
}
