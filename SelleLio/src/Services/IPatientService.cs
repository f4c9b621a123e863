/*
 * Declares the asynchronous patient operations: a search filtered by active status, a lookup by
 * id, image, dashboard and missed-dose queries, and switching a patient's activation.
 */
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IPatientService
    {
        Task<PatientSearchResult> GetPatients(PatientSearchCriteria searchCriteria, bool active);
        Task<PatientModel> GetPatient(int patientId);
        /// <summary>
        /// Takes the whole patient model rather than an id, unlike GetPatient.
        /// </summary>
        Task<byte[]> GetPatientImage(PatientModel patientModel);
        Task<PatientDashboardModel> GetPatientDashboard(PatientModel patientModel);
        Task<List<MissedOpioidDoseModel>> GetMissedOpioidDosesInLastWeek(int patientId);
        /// <summary>
        /// The returned task carries any failure of the request.
        /// </summary>
        Task UpdatePatientActivation(int patientId, bool active);
    }    
}
