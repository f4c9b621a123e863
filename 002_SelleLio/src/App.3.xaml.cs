using SelleLio.APIClient;
using SelleLio.DependencyServices;
using SelleLio.Services;
using Xamarin.Forms;

namespace SelleLio
{
    public partial class App
    {
        /// <summary>
        /// Static fields initialize in order; keep these above the services below, or they receive
        /// null.
        /// </summary>
        private static readonly IPvWebApiClient ApiClient = new PvWebApiClient();
        private static readonly IPhotoCache PhotoCache = DependencyService.Get<IPhotoCache>();
        private static readonly IUserService UserService = new UserService(ApiClient);
        private static readonly IAuthenticationService AuthService = new AuthenticationService(ApiClient, UserService, PhotoCache);

        /// <summary>
        /// Unset values default to Unspecified.
        /// </summary>
        public enum Theme
        {
            Unspecified = 0,
            Light = 1,
            Dark = 2
        }
    }
}
