/*
 * Signs the user in and out and keeps a login token in secure storage for later sessions. LogIn
 * takes one of two paths: with both user name and password empty it tries the stored token, and
 * otherwise it posts the credentials with any two-factor codes. The outcome is held in the
 * in-memory _isAuthenticated flag, and a successful login then loads the logged-in user through
 * IUserService. SaveCredentials asks the server for a mobile token and stores it.
 * HasSavedCredentials and DeleteCredentials read and remove that stored account.
 */
using SelleLio.APIClient;
using SelleLio.DependencyServices;
using SelleLio.Helpers;
using SelleLio.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Auth;
using Infrastructure.Data.Models.Auth;
using System.Linq;

namespace SelleLio.Services
{
    public class AuthenticationService : BaseService, IAuthenticationService
    {
        /// <summary>
        /// Property key in the stored account that holds the token written by SaveCredentials.
        /// </summary>
        private const string TokenKey = "Token";
        private const string PasswordKey = "Password";
        /// <summary>
        /// Set only by LogIn and LogOut. It lives in memory, so it starts false in each new service
        /// instance.
        /// </summary>
        private bool _isAuthenticated;
        /// <summary>
        /// TryLoginAsync compares the server's JSON string reply to this. Any other reply, null
        /// included, counts as a failed login.
        /// </summary>
        private const string Success = "Success";
        private readonly IUserService _userService;
        private readonly IPhotoCache _photoCache;

        public AuthenticationService(IPvWebApiClient apiClient, IUserService userService, IPhotoCache photoCache)
            : base(apiClient)
        {
            _userService = userService;
            _photoCache = photoCache;
        }

        public bool IsAuthenticated()
        {
            return _isAuthenticated;
        }

        public async Task<bool> LogIn(string userName, string password, string twoFactorCode = null, string twoFactorRecoveryCode = null)
        {
            // The token path is taken only when both values are empty. If just one is empty, the
            // pair still goes to TryLoginAsync.
            if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password))
            {
                _isAuthenticated = await TryTokenLoginAsync();
            }
            else
            {
                _isAuthenticated = await TryLoginAsync(userName, password, twoFactorCode, twoFactorRecoveryCode);
            }

            if (IsAuthenticated())
            {
                // The returned user is not used here. The call runs only after a successful login.
                await _userService.GetLoggedInUser();
            }

            return _isAuthenticated;
        }

        private async Task<bool> TryLoginAsync(string userName, string password, string twoFactorCode, string twoFactorRecoveryCode)
        {
            var credentials = new AuthRequestModel
            {
                UserId = userName,
                Password = password,
                TwoFactorCode = twoFactorCode,
                TwoFactorRecoveryCode = twoFactorRecoveryCode
            };
            var result = await _apiClient.PostAsync("auth/login", MimeTypes.Json<string>(), credentials, MimeTypes.Json<AuthRequestModel>());
            // Calling Equals on the constant means a null result gives false instead of throwing.
            return Success.Equals(result);
        }

        private async Task<bool> TryTokenLoginAsync()
        {
            var account = await GetLocalAccount();
            if (account == null)
            {
                return false;
            }

            // An account without a token property is treated the same as having no account.
            if (!account.Properties.TryGetValue(TokenKey, out var token))
            {
                return false;
            }

            // The token is sent as a JSON string body. Any non-null AuthRequestModel reply counts
            // as success.
            return await _apiClient.PostAsync<string, AuthRequestModel>("auth/token-login", MimeTypes.Json<AuthRequestModel>(), token, MimeTypes.Json<string>()) != null;
        }

        public async Task<bool> IsRegisteredForTwoFactorAuthentication(string userName, string password)
        {
            var credentials = new AuthRequestModel
            {
                UserId = userName,
                Password = password,
            };
            // Returns the server's boolean reply as is. No two-factor code is sent with this
            // check.
            return await _apiClient.PostAsync("auth/two-factor/registration", MimeTypes.Json<bool>(), credentials, MimeTypes.Json<AuthRequestModel>());
        }

        public async Task<bool> LogOut()
        {
            // Local state is cleared before the server call. IsAuthenticated therefore reports
            // false even if the server logout fails.
            _isAuthenticated = false;
            _userService.ResetLoggedInUser(); 
            _photoCache.Clear();
            return await _apiClient.Logout();
        }

        public async Task SaveCredentials()
        {
            var token = await CreateToken();

            // The stored account holds only the token, with no user name or password.
            var account = new Account
            {
                Properties = { { TokenKey, token } }
            };
            // The service name matches the one used by GetLocalAccount and DeleteCredentials, so
            // those methods find this account.
            await SecureStorageAccountStore.SaveAsync(account, "com.syrilio.SelleLio");
        }

        public async Task<bool> HasSavedCredentials()
        {
            var account = await GetLocalAccount();
            // Check if we have a password stored. This will cause the user to be logged out (only once)
            // after the app has been updated to a version which uses secure storage.
            // This will ensure the user is not stuck on the login page 
            if (account != null && account.Properties.ContainsKey(PasswordKey))
            {
                await DeleteCredentials();
                Settings.RestoreDefaults();
                return false;
            }
            return account != null;
        }

        public async Task DeleteCredentials()
        {
            var account = await GetLocalAccount();
            if (account != null)
            {
                // Removes the secure storage entry under the same service name. Nothing is removed
                // when no account is found.
                Xamarin.Essentials.SecureStorage.Remove("com.syrilio.SelleLio");
            }
        }

        private async Task<Account> GetLocalAccount()
        {
            // Only the first account for the service is used. The result is null when there is
            // none.
            return (await SecureStorageAccountStore.FindAccountsForServiceAsync("com.syrilio.SelleLio")).FirstOrDefault();
        }

        private async Task<string> CreateToken()
        {
            // The token type goes in the query string, and the post has no body.
            var qp = new QueryParameters().AddEnum("tokenType", AuthTokenType.Mobile);
            return await _apiClient.PostAsync<string>("auth/tokens", MimeTypes.Json<string>(), queryParameters: qp);
        }
    }
}
