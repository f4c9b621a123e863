/*
 * Edits app settings, namely fingerprint use and the inactivity timeout, and offers sign-out. The
 * constructor starts LoadData without waiting for it, and LoadData fills the fields from Settings
 * and the authentication service. InitializeAsync reads the modal flag and picks a biometric label
 * for the platform. Done writes back only the values that changed, then goes back, modally if the
 * opener passed true under ModalParamName. Logout asks for confirmation, logs the event and signs
 * out. On success it clears saved credentials and settings and restarts at the login page.
 */
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using SelleLio.Helpers;
using SelleLio.Infrastructure.Enums;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel
    {
        public const string ModalParamName = "modal";

        private bool _useFingerprint;
        private string _biometricsLabel;
        private int _inactivityTime;
        private bool _isFingerprintAvailable;
        private bool _isUseFingerprintEnabled;

        private readonly IAuthenticationService _authenticationService;
       private readonly IUserService _userService;

        /// <summary>
        /// This chooses how Done navigates back; it stays false unless the opener passes the modal
        /// parameter.
        /// </summary>
        private bool _isModal = false;

        public bool UseFingerprint
        {
            get { return _useFingerprint; }
            set { SetProperty(ref _useFingerprint, value); }
        }

        public string BiometricsLabel
        {
            get { return _biometricsLabel; }
            set { SetProperty(ref _biometricsLabel, value); }
        }

        public int InactivityTime
        {
            get { return _inactivityTime; }
            set { SetProperty(ref _inactivityTime, value); }
        }

        public bool IsFingerprintAvailable
        {
            get { return _isFingerprintAvailable; }
            set { SetProperty(ref _isFingerprintAvailable, value); }
        }

        public bool IsUseFingerprintEnabled
        {
            get { return _isUseFingerprintEnabled; }
            set { SetProperty(ref _isUseFingerprintEnabled, value); }
        }


        public DelegateCommand DoneCommand { get; private set; }

        public DelegateCommand LogoutCommand { get; private set; }


        public SettingsPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IAuthenticationService authenticationService, IUserService userService) : base(navigationService, dialogService, activityLogger)
        {
            _authenticationService = authenticationService;
            _userService = userService;
            DoneCommand = new DelegateCommand(Done, () => true);
            LogoutCommand = new DelegateCommand(Logout, CanLogout);

            // LoadData is not awaited, so the properties may fill in after the page is shown and
            // after InitializeAsync runs. Load errors appear as an alert.
            LoadData();
        }

        private UserModel _userModel;

        public override async System.Threading.Tasks.Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey((ModalParamName)))
            {
                _isModal = parameters.GetValue<bool>(ModalParamName);
            }

            string biometricsLabel = string.Empty;

            // Android always gets the fingerprint label. On iOS the label follows the reported
            // authentication type, and any other type leaves it empty.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    biometricsLabel = "Use fingerprint";
                    break;
                case Device.iOS:
                    switch (await CrossFingerprint.Current.GetAuthenticationTypeAsync())
                    {
                        case AuthenticationType.Fingerprint:
                            biometricsLabel = "Use Touch ID";
                            break;
                        case AuthenticationType.Face:
                            biometricsLabel = "Use Face ID";
                            break;
                    }
                    break;
                default:
                    biometricsLabel = "Unsupported platform?";
                    break;
            }

            BiometricsLabel = biometricsLabel;
        }

        private async void LoadData()
        {
            try
            {
                IsFingerprintAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);

                // When biometrics are unavailable, UseFingerprint stays false and the
                // saved-credentials check is skipped.
                if (IsFingerprintAvailable)
                {
                    IsUseFingerprintEnabled = await _authenticationService.HasSavedCredentials();
                    UseFingerprint = Settings.UseFingerprint;
                }

                // The inactivity time is read whether or not biometrics are supported.
                InactivityTime = Settings.InactivityTime;

                _userModel = await _userService.GetLoggedInUser();
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Settings error", e.Message, "OK");
            }
        }

        protected async void Done()
        {
            // If biometrics were unavailable at load, UseFingerprint is false here, so a stored
            // true is overwritten with false.
            if (Settings.UseFingerprint != UseFingerprint)
            {
                Settings.UseFingerprint = UseFingerprint;
            }

            if (Settings.InactivityTime != InactivityTime)
            {
                Settings.InactivityTime = InactivityTime;
                // The timer is stopped and started again only when the value changed, and only
                // after the new value is stored.
                App.Instance.StopInactivityTimer();
                App.Instance.StartInactivityTimer();
            }

            await _navigationService.GoBackAsync(useModalNavigation: _isModal);
        }

        private async void Logout()
        {
            try
            {
                // Nothing happens when the user answers No.
                if (await _dialogService.DisplayAlertAsync("DrataLor", "Are you sure you want to sign out?", "Yes", "No"))
                {
                    IsBusy = true;
                    // Uses the user loaded in LoadData; before that load has finished, this fails
                    // and the error is shown.
                    await _activityLogger.LogActivity(DrataLorObjectName.User, DrataLorObjectAction.LoggedOut, _userModel.Id, 0,  "");
                    if (await _authenticationService.LogOut() == false)
                    {
                        await _dialogService.DisplayAlertAsync("Logout failure", "Please try again", "OK");
                    }
                    else
                    {
                        // Credentials and settings are cleared only when LogOut reports success. A
                        // false result keeps them and shows an alert.
                        await _authenticationService.DeleteCredentials();
                        App.Instance.StopInactivityTimer();
                        Settings.RestoreDefaults();
                        // An absolute path that starts with a slash replaces the whole navigation
                        // stack with the login page.
                        await _navigationService.NavigateAsync("/Login");
                    }
                    IsBusy = false;
                }

            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Logout failure", e.Message, "OK");
            }
            finally
            {
                // This also clears IsBusy when a step throws after it was set.
                IsBusy = false;
            }
        }

        private bool CanLogout()
        {
            // This is evaluated only when the command's state is queried.
            return _authenticationService.IsAuthenticated();
        }
    }
}
