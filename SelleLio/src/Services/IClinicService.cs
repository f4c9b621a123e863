/*
 * Asynchronously fetches the clinics as UserClinicModel items.
 */
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IClinicService
    {
        Task<IEnumerable<UserClinicModel>> GetClinics();
    }
}
