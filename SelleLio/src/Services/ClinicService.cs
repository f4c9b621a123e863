using SelleLio.APIClient;
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    /// <summary>
    /// Fetches the clinics of the current user. The server returns them as an array, which is
    /// handed back as an enumerable.
    /// </summary>
    public class ClinicService : BaseService, IClinicService
    {
        public ClinicService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        public async Task<IEnumerable<UserClinicModel>> GetClinics()
        {
            return await _apiClient.GetAsync<UserClinicModel[]>(
                url: "user/clinics",
                mimeType: MimeTypes.Json<UserClinicModel[]>());
        }
    }
}
