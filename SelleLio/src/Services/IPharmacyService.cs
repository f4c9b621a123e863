/*
 * Asynchronously fetches the list of pharmacies.
 */
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IPharmacyService
    {
        Task<IEnumerable<PharmacyModel>> GetPharmacies();
    }
}
