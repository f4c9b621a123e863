using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using SelleLio.Config;
using SelleLio.DependencyServices;
using SelleLio.Helpers;
using SelleLio.Infrastructure.Enums;
using SelleLio.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    using Models;

    /// <summary>
    /// View model for the login page.
    /// </summary>
    public class LoginPageViewModel : BaseViewModel
    {
        private string _userName = String.Empty;
        private string _password = String.Empty;
        private string _twoFactorCode = String.Empty;
        private string _twoFactorRecoveryCode = String.Empty;
        private bool _collectTwoFactorCode;
        private bool _collectTwoFactorRecoveryCode;
        /// <summary>
        /// This starts from the saved preference so the fingerprint path hides the credential
        /// fields until biometrics fail.
        /// </summary>
        private bool _isUseFingerprintEnabled = Settings.UseFingerprint;

        private readonly IAuthenticationService _authenticationService;
        private readonly IUserService _userService;

        /// <summary>
        /// Set by any credential edit, including the code fields, so the two-factor registration
        /// check only runs once the user has typed something. A fingerprint-triggered login never
        /// sets it and skips the check.
        /// </summary>
        private bool _credentialsModified;

        /// <summary>
        /// The entered user name.
        /// </summary>
        public string UserName
        {
            get => _userName;
            // Each edit re-evaluates CanLogin and marks the credentials as modified.
            set => SetProperty(ref _userName, value, RaiseAllCommandsChanged);
        }

        /// <summary>
        /// The entered password.
        /// </summary>
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value, RaiseAllCommandsChanged);
        }

        /// <summary>
        /// The entered two-factor authentication code.
        /// </summary>
        public string TwoFactorCode
        {
            get => _twoFactorCode;
            set => SetProperty(ref _twoFactorCode, value, RaiseAllCommandsChanged);
        }

        /// <summary>
        /// The entered two-factor recovery code.
        /// </summary>
        public string TwoFactorRecoveryCode
        {
            get => _twoFactorRecoveryCode;
            set => SetProperty(ref _twoFactorRecoveryCode, value, RaiseAllCommandsChanged);
        }

        /// <summary>
        /// Whether or not we should be collecting a two-factor authentication code.
        /// </summary>
        public bool CollectTwoFactorCode
        {
            get => _collectTwoFactorCode;
            // CollectCredentials is computed from this flag, so the binding must be notified when
            // the flag changes.
            set => SetProperty(ref _collectTwoFactorCode, value, () => RaisePropertyChanged(nameof(CollectCredentials)));
        }

        /// <summary>
        /// Whether or not we should be collecting a two-factor recovery code.
        /// </summary>
        public bool CollectTwoFactorRecoveryCode
        {
            get => _collectTwoFactorRecoveryCode;
            set => SetProperty(ref _collectTwoFactorRecoveryCode, value, () => RaisePropertyChanged(nameof(CollectCredentials)));
        }

        /// <summary>
        /// Whether or not fingerprint authentication is enabled.
        /// </summary>
        public bool IsUseFingerprintEnabled
        {
            get => _isUseFingerprintEnabled;
            set => SetProperty(ref _isUseFingerprintEnabled, value, () => RaisePropertyChanged(nameof(CollectCredentials)));
        }

        /// <summary>
        /// Whether or not we are collecting user name and password credentials.
        /// </summary>
        public bool CollectCredentials => !IsUseFingerprintEnabled && !CollectTwoFactorCode && !CollectTwoFactorRecoveryCode;

        /// <summary>
        /// A command for logging into DrataLor — as known as clicking the login button.
        /// </summary>
        public DelegateCommand LoginCommand { get; private set; }

        /// <summary>
        /// Command to switch from two-factor authentication code to two-factor recovery code.
        /// </summary>
        public DelegateCommand UseRecoveryCodeCommand { get; private set; }

        /// <summary>
        /// Command to bring up the forgot password form.
        /// </summary>
        public DelegateCommand ForgotPasswordCommand { get; private set; }

        /// <summary>
        /// Creates a new <see cref="LoginPageViewModel"/>.
        /// </summary>
        /// <param name="navigationService">The application navigation service.</param>
        /// <param name="authenticationService">The user authentication service.</param>
        /// <param name="dialogService">The application modal dialog service.</param>
        /// <param name="userService">The user management service.</param>
        /// <param name="activityLogger">The application activity logger.</param>
        public LoginPageViewModel(INavigationService navigationService, IAuthenticationService authenticationService, IPageDialogService dialogService,
            IUserService userService, IActivityLogger activityLogger)
            : base(navigationService, dialogService, activityLogger)
        {
            _authenticationService = authenticationService;
            _userService = userService;

            LoginCommand = new DelegateCommand(Login, CanLogin);
            UseRecoveryCodeCommand = new DelegateCommand(UseRecoveryCode, CanUseRecoveryCode);
            ForgotPasswordCommand = new DelegateCommand(GoToPasswordResetPage, () => true);
        }

        /// <inheritdoc />
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The update check runs first, so an outdated app goes to the update prompt and never
            // attempts a biometric login.
            IUpdateChecker updateChecker = DependencyService.Get<IUpdateChecker>();

            IsBusy = true;

            bool isUpdateAvailable = await updateChecker.IsUpdateAvailable();

            IsBusy = false;

            if (isUpdateAvailable)
            {
                await _navigationService.NavigateAsync("/UpdatePrompt");
            }
            else
            {
                TryFingerprintLogin();
            }
        }

        /// <summary>
        /// Attempts to gain access using biometrics.
        /// </summary>
        private async void TryFingerprintLogin()
        {
            // If we do not have saved credentials, the person has probably logged out, so reset the session.
            if (!await _authenticationService.HasSavedCredentials())
            {
                // Without saved credentials, biometrics cannot complete a login, so the flag is
                // cleared and the normal form shows.
                IsUseFingerprintEnabled = false;
                return;
            }

            // On Android, biometrics are only tried when the major OS version is greater than 6.
            // Other platforms go straight to the plugin's availability check.
            bool isFingerprintAvailable = Device.RuntimePlatform != Device.Android || CrossDeviceInfo.Current.VersionNumber.Major > 6;

            if (isFingerprintAvailable)
            {
                isFingerprintAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);
            }

            if (!isFingerprintAvailable)
            {
                return;
            }

            if (Settings.UseFingerprint)
            {
                AuthenticationRequestConfiguration dialogConfig = new AuthenticationRequestConfiguration("Authentication", "Use biometrics to access DrataLor Mobile")
                {
                    FallbackTitle = "Enter password",
                    AllowAlternativeAuthentication = false
                };

                FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync(dialogConfig);
                if (result.Status == FingerprintAuthenticationResultStatus.Succeeded)
                {
                    // The sleep time is reset before logging in, so the inactivity timer does not
                    // immediately lock the fresh session.
                    await App.Instance.ResetSleepDateTime();
                    // Login here runs with the current fields and, because _credentialsModified is
                    // false, goes straight to the saved-credential login.
                    Login();
                }
                else
                {
                    // Disable fingerprint unlocking for this session — they'll have to enter credentials to proceed.
                    IsUseFingerprintEnabled = false;

                    // Stop listening for inactivity since they won't be logged in.
                    App.Instance.StopInactivityTimer();

                    UserName = String.Empty;
                    Password = String.Empty;
                }
            }
        }

        /// <summary>
        /// Logs in to DrataLor via the API — logic after clicking the login button go here.
        /// </summary>
        private async void Login()
        {
            try
            {
                IsBusy = true;

                string userName = UserName;
                string password = Password;

                // The two-factor check only runs on the password form after an edit. When a code
                // is required, the method returns and the user logs in again with the code.
                if (CollectCredentials && _credentialsModified)
                {
                    // Before we authenticate, check if this user is a two-factor client.
                    CollectTwoFactorCode = await _authenticationService.IsRegisteredForTwoFactorAuthentication(userName, password);
                    if (CollectTwoFactorCode)
                    {
                        // If this user is a two-factor client, we still need to collect the two-factor code.
                        return;
                    }
                }

                // Null is passed for whichever code is not being collected, so only the active
                // kind is sent.
                string twoFactorCode = CollectTwoFactorCode ? TwoFactorCode : null;
                string twoFactorRecoveryCode = CollectTwoFactorRecoveryCode ? TwoFactorRecoveryCode : null;

                if (await _authenticationService.LogIn(userName, password, twoFactorCode, twoFactorRecoveryCode))
                {
                    UserModel user = await _userService.GetLoggedInUser();

                    // A user who authenticates without mobile permission is logged out at once,
                    // and all fields and modes are reset to the start.
                    if (!user.Permissions.CanAccessPVMobile)
                    {
                        await _authenticationService.LogOut();
                    
                        await _dialogService.DisplayAlertAsync("Permission Error",
                            "You do not have permission to use DrataLor Mobile.\nPlease contact the clinic administrator to request access.",
                            "OK");

                        UserName = String.Empty;
                        Password = String.Empty;
                        CollectTwoFactorCode = false;
                        CollectTwoFactorRecoveryCode = false;
                    }
                    else
                    {
                        await _activityLogger.LogActivity(DrataLorObjectName.User, DrataLorObjectAction.LoggedIn, user.Id, 0);

                        // check if use Fingerprint is possible next time, Register for next time if needed
                        await PromptForBiometricsRegistration();

                        // The inactivity timer starts only after a fully successful login. Failure
                        // paths stop it.
                        App.Instance.StartInactivityTimer();

                        // Desktop and tablet layouts open a master-detail workspace, and phones
                        // open the main page. Both use absolute URIs, which replace the navigation
                        // stack.
                        if (Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.Tablet)
                        {
                            await _navigationService.NavigateAsync("/Index/Navigation/PatientWorkspaceNoContent");
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("/Navigation/Main");
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including service or network errors, is treated as bad
                // credentials. Saved credentials and settings are wiped so biometrics cannot retry
                // them.
                await _dialogService.DisplayAlertAsync("Login failure", "Please recheck your credentials and try again", "OK");

                // Disable fingerprint unlocking for this session — they'll have to enter credentials to proceed.
                IsUseFingerprintEnabled = false;

                // Stop listening for inactivity since they won't be logged in.
                App.Instance.StopInactivityTimer();

                UserName = String.Empty;
                Password = String.Empty;

                // Delete any saved credentials since they will be invalid.
                await _authenticationService.DeleteCredentials();

                // Restore the default setting values, since logging in will fail without credentials.
                Settings.RestoreDefaults();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Prompt the user to see if they want to use any available bio metrics for login next time
        /// </summary>
        private async Task PromptForBiometricsRegistration()
        {
            // The prompt appears only once: the flag is cleared after either answer.
            if (await CrossFingerprint.Current.IsAvailableAsync(true) && Settings.PromptRegisterLocalAuthentication)
            {
                // Prompt the user to register to use biometrics (if they have not already been asked)
                string localAuth = "your fingerprint";

                // Only iOS distinguishes Touch ID from Face ID. Other platforms keep the generic
                // wording.
                if (Device.RuntimePlatform == "iOS")
                {
                    switch (await CrossFingerprint.Current.GetAuthenticationTypeAsync())
                    {
                        case AuthenticationType.Fingerprint:
                            localAuth = "Touch ID";
                            break;
                        case AuthenticationType.Face:
                            localAuth = "Face ID";
                            break;
                    }
                }

                if (await _dialogService.DisplayAlertAsync("DrataLor", $"Would you like to use {localAuth} to authenticate locally?\n\nYou can always change your preference later in the app settings.", "Yes", "No"))
                {
                    Settings.UseFingerprint = true;

                    // Credentials are saved only when the user opts in, since the biometric login
                    // replays them.
                    await _authenticationService.SaveCredentials();
                }

                Settings.PromptRegisterLocalAuthentication = false;
            }

        }

        /// <summary>
        /// Determines whether the user can log in.
        /// </summary>
        /// <returns>True if allowed, false otherwise.</returns>
        private bool CanLogin()
        {
            return !IsBusy &&
                UserName.Length > 0 &&
                Password.Length > 0 &&
                (!CollectTwoFactorCode || (TwoFactorCode.Length == 6 && TwoFactorCode.ToCharArray().All(c => Char.IsDigit(c)))) &&
                (!CollectTwoFactorRecoveryCode || TwoFactorRecoveryCode.Length == 8);
        }

        /// <summary>
        /// Switches from standard two-factor authentication to using a recovery code.
        /// </summary>
        private void UseRecoveryCode()
        {
            // Leaving code mode before entering recovery mode keeps only one code kind active.
            // Both setters refresh CollectCredentials.
            CollectTwoFactorCode = false;
            CollectTwoFactorRecoveryCode = true;
        }

        /// <summary>
        /// Determines whether the user can switch to recovery code mode.
        /// </summary>
        /// <returns>True if allowed, false otherwise.</returns>
        private bool CanUseRecoveryCode()
        {
            // Always available.
            return true;
        }

        private void RaiseAllCommandsChanged()
        {
            LoginCommand.RaiseCanExecuteChanged();
            // Every change to a bound credential or code property counts as a modification, and
            // the flag is never reset.
            _credentialsModified = true;
        }

        /// <inheritdoc />
        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();

            // Login stays disabled while a login or update check is in progress, preventing
            // overlapping attempts.
            LoginCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handles the login helper link being triggered.
        /// </summary>
        private async void GoToPasswordResetPage()
        {
            await Launcher.TryOpenAsync(new Uri(Configuration.Instance.ResetPasswordPageURI));
        }
    }
}
