/*
 * Fetches providers from the user/providers endpoint of the web API as JSON, through the client
 * that the base class holds.
 */
using SelleLio.APIClient;
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public class ProviderService : BaseService, IProviderService
    {
        public ProviderService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        public async Task<IEnumerable<ProviderModel>> GetProviders()
        {
            // The response is deserialized as an array, which callers receive typed as an
            // IEnumerable.
            return await _apiClient.GetAsync<ProviderModel[]>(
                url: "user/providers",
                mimeType: MimeTypes.Json<ProviderModel[]>());
        }
    }
}
