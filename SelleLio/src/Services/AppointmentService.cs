/*
 * Wraps the server's appointment routes: check-in, check-out, prefill data, a warning check and
 * creation. Each method builds a route from patient and appointment ids and calls the shared
 * _apiClient inherited from BaseService, asking for JSON back. No state is kept between calls. The
 * warning and create calls post the same AppointmentCreateModel as a JSON body to routes under the
 * patient.
 */
using SelleLio.APIClient;
using SelleLio.Models;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public class AppointmentService : BaseService, IAppointmentService
    {
        public AppointmentService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        public Task<AppointmentModel> CheckInAppointment(AppointmentModel model)
        {
            // Check-in needs both the patient id and the appointment id in the route, and it posts
            // no body.
            return _apiClient.PostAsync(
                $"/patients/{model.PatientId}/appointments/{model.Id}/check-in",
                MimeTypes.Json<AppointmentModel>());
        }

        public Task<AppointmentModel> CheckOutAppointment(AppointmentModel model)
        {
            // Unlike check-in, the check-out route carries only the appointment id.
            return _apiClient.PostAsync(
                $"/patients/appointments/{model.Id}/check-out",
                MimeTypes.Json<AppointmentModel>());
        }

        public async Task<AppointmentPrefillModel> GetAppointmentPrefillInfo(PatientModel patientModel)
        {
            return await _apiClient.GetAsync<AppointmentPrefillModel>($"patients/{patientModel.Id}/appointments/prefill-info", MimeTypes.Json<AppointmentPrefillModel>());
        }

        public async Task<AppointmentWarningInfo> GetAppointmentWarningInfo(PatientModel patientModel, AppointmentCreateModel model)
        {
            // The type arguments are the request body type, then the reply type. The accept type
            // comes before the body and its content type.
            return await _apiClient.PostAsync<AppointmentCreateModel, AppointmentWarningInfo>(
                $"/patients/{patientModel.Id}/appointments/warning-info",
                MimeTypes.Json<AppointmentWarningInfo>(),
                model,
                MimeTypes.Json<AppointmentCreateModel>());
        }

        public async Task<AppointmentModel> CreateAppointment(PatientModel patientModel, AppointmentCreateModel model)
        {
            return await _apiClient.PostAsync<AppointmentCreateModel, AppointmentModel>(
                $"/patients/{patientModel.Id}/appointments",
                MimeTypes.Json<AppointmentModel>(),
                model,
                MimeTypes.Json<AppointmentCreateModel>());
        }
    }
}
