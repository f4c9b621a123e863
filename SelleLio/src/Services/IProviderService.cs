/*
 * Asynchronously fetches the list of providers.
 */
using System.Threading.Tasks;
using SelleLio.Models;
using System.Collections.Generic;

namespace SelleLio.Services
{
    public interface IProviderService
    {
        Task<IEnumerable<ProviderModel>> GetProviders();
    }
}
