using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// The tabbed workspace of one patient. The tabs read the same "model" parameter.
    /// </summary>
    public class PatientWorkspacePageViewModel : BaseViewModel
    {
        private readonly IUserService _userService;
        private PatientModel _patient;
        private UserModel _user;

        public PatientModel Patient
        {
            get => _patient;
            set => SetProperty(ref _patient, value);
        }

        public UserModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        /// <summary>
        /// Set by the page; removes the tabs the user may not view.
        /// </summary>
        public Func<bool> ApplyPermissions { get; set; }

        public PatientWorkspacePageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IUserService userService)
            : base(navigationService, dialogService, activityLogger)
        {
            _userService = userService;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            Patient = parameters.GetValue<PatientModel>("model");
            User = await _userService.GetLoggedInUser();
            ApplyPermissions?.Invoke();
        }
    }
}
