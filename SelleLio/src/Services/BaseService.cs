/*
 * Holds the API client that derived services use for their requests.
 */
using SelleLio.APIClient;

namespace SelleLio.Services
{
    public class BaseService
    {
        protected readonly IPvWebApiClient _apiClient;

        public BaseService(IPvWebApiClient apiClient)
        {
            _apiClient = apiClient;
        }
    }
}
