/*
 * Logs in with a user name and password plus an optional two-factor or recovery code, and logs
 * out. It reports authentication synchronously and checks, saves or deletes stored credentials
 * asynchronously.
 */
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IAuthenticationService
    {
        Task<bool> LogIn(string userName, string password, string twoFactorCode = null, string twoFactorRecoveryCode = null);
        Task<bool> IsRegisteredForTwoFactorAuthentication(string userName, string password);
        Task<bool> LogOut();
        bool IsAuthenticated();
        Task<bool> HasSavedCredentials();
        Task SaveCredentials();
        Task DeleteCredentials();
    }
}
