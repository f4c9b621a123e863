/*
 * Gets the logged-in user asynchronously and resets it synchronously. It also fetches quick texts
 * for a patient and a QuickTextModel, and saves activity log entries.
 */
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IUserService
    {
        Task<UserModel> GetLoggedInUser();
        void ResetLoggedInUser();
        Task<List<QuickTextModel>> GetQuickTexts(PatientModel patientModel, QuickTextModel quickTextModel);
        Task SaveActivityLog(ActivityLogModel model);
    }
}
