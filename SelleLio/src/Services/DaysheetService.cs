/*
 * Fetches one day's appointments from the server and filters them on the device by provider,
 * clinic, patient and status.
 */
using SelleLio.APIClient;
using System;
using SelleLio.Models;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Linq;

namespace SelleLio.Services
{
    public class DaysheetService : BaseService, IDaysheetService
    {
        public DaysheetService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        public async Task<IEnumerable<AppointmentModel>> GetAppointments(AppointmentsSearchCriteria searchCriteria)
        {
            // The date is sent as yyyy-MM-dd in the Gregorian calendar, so the time of day and the
            // device's calendar are ignored.
            var appointments = await _apiClient.GetAsync<AppointmentModel[]>("/daysheet/" +
                searchCriteria.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "/appointments",
                MimeTypes.Json<AppointmentModel[]>());
            // A provider or clinic id of 0 matches all appointments. Appointments with a PatientId
            // of 0 or below are dropped. For example, Provider.Id 0 with ClinicId 5 keeps every
            // clinic-5 appointment whose status is in the list. Provider and Clinic must be set
            // before this call.
            return appointments.Where(
                o => (o.ProviderId == searchCriteria.Provider.Id || searchCriteria.Provider.Id == 0)
                && (o.ClinicId == searchCriteria.Clinic.ClinicId || searchCriteria.Clinic.ClinicId == 0)
                && o.PatientId > 0
                && searchCriteria.AppointmentStatuses.Contains(o.Status));
        }
    }

    public class AppointmentsSearchCriteria
    {
        /// <summary>
        /// Defaults to the moment the criteria are created. Only its date part reaches the request.
        /// </summary>
        public DateTime Date = DateTime.Now;
        public UserClinicModel Clinic;
        public ProviderModel Provider;
        /// <summary>
        /// Starts empty, and an empty list lets no appointment through the filter.
        /// </summary>
        public List<AppointmentStatus> AppointmentStatuses = new List<AppointmentStatus>();
    }
}
