/*
 * Fetches all pharmacies from the web API as JSON through the client that the base class holds.
 */
using SelleLio.APIClient;
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public class PharmacyService : BaseService, IPharmacyService
    {
        public PharmacyService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        public async Task<IEnumerable<PharmacyModel>> GetPharmacies()
        {
            // The response is deserialized as a List and returned typed as an IEnumerable of
            // pharmacies.
            return await _apiClient.GetAsync<List<PharmacyModel>>(
                url: "pharmacies",
                mimeType: MimeTypes.Json<List<PharmacyModel>>());
        }
    }
}
