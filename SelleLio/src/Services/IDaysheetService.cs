/*
 * Asynchronously fetches the appointments that match an AppointmentsSearchCriteria.
 */
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IDaysheetService
    {
        Task<IEnumerable<AppointmentModel>> GetAppointments(AppointmentsSearchCriteria searchCriteria);
    }
}
