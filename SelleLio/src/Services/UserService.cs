/*
 * Wraps user-related web API calls. The logged-in user is cached in a static field shared by all
 * instances, so a non-null result is reused until ResetLoggedInUser clears it.
 */
using SelleLio.APIClient;
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public class UserService : BaseService, IUserService
    {
        public UserService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        private static UserModel _userModel;
        public async Task<UserModel> GetLoggedInUser()
        {
            if (_userModel == null)
            {
                _userModel = await _apiClient.GetAsync<UserModel>(
                    url: "user",
                    mimeType: MimeTypes.Json<UserModel>());
            }
            return _userModel;
        }

        public void ResetLoggedInUser()
        {
            _userModel = null;
        }

        public Task<List<QuickTextModel>> GetQuickTexts(PatientModel patientModel, QuickTextModel quickTextModel)
        {
            return _apiClient.GetAsync<List<QuickTextModel>>(
                url: string.Format("patients/{0}/quick-keys", patientModel.Id),
                mimeType: MimeTypes.Json<List<QuickTextModel>>(), 
                queryParameters: new QueryParameters().Add("includeRichText", false));
        }

        public Task SaveActivityLog(ActivityLogModel model)
        {
            // Posts the model as JSON and expects no response body, hence VoidType and no Accept
            // type.
            return _apiClient.PostAsync<ActivityLogModel, VoidType>(
                url: string.Format("activity-log"),
                accept: MimeTypes.None(),
                content: model,
                contentType: MimeTypes.Json<ActivityLogModel>());
        }
    }
}
