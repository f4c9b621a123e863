/*
 * Gives the general script page logic a second, separately named view model type, whose behaviour
 * comes entirely from GeneralScriptPageViewModel and the six services injected here.
 */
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
    /// <summary>
    /// Adds nothing to GeneralScriptPageViewModel and passes every dependency to the base
    /// constructor.
    /// </summary>
    public class CommentBasedScriptPageViewModel : GeneralScriptPageViewModel
    {
        /// <summary>
        /// Arguments are forwarded by position, so a change to the base constructor's parameters
        /// must be mirrored here or this class will not compile.
        /// </summary>
        public CommentBasedScriptPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService,
            IEventAggregator eventAggregator,
            IUserService userService) : base(navigationService, dialogService, activityLogger, scriptService, eventAggregator, userService)
        {
        }
    }
}
