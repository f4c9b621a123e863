/*
 * Asynchronous appointment operations. Check-in and check-out take and return an AppointmentModel,
 * while prefill, warning lookup and creation all take a PatientModel. Warning lookup and creation
 * also share an AppointmentCreateModel, so warnings can be fetched for the same input before an
 * appointment is created.
 */
using SelleLio.Models;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IAppointmentService
    {
        Task<AppointmentModel> CheckInAppointment(AppointmentModel model);
        Task<AppointmentModel> CheckOutAppointment(AppointmentModel model);
        Task<AppointmentPrefillModel> GetAppointmentPrefillInfo(PatientModel patientModel);
        Task<AppointmentWarningInfo> GetAppointmentWarningInfo(PatientModel patientModel, AppointmentCreateModel model);
        Task<AppointmentModel> CreateAppointment(PatientModel patientModel, AppointmentCreateModel model);
    }
}
