/*
 * Holds patient search paging criteria and two services: NoteService for patient notes, and
 * PatientService for patient records, photos, search, dashboard, missed doses and activation. Both
 * services send requests through the inherited API client. PatientService also reads and fills the
 * shared photo cache, and falls back to an embedded default image when the server returns no
 * photo. GetPatients sends the From and To window from PatientSearchCriteria as record numbers.
 */
using SelleLio.DependencyServices;
using System.Reflection;
using SR = System.Reflection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelleLio.APIClient;
using SelleLio.Models;


namespace SelleLio.Services
{
    public class PatientSearchCriteria
    {
        /// <summary>
        /// Sets the width of each search page window.
        /// </summary>
        public static readonly int PageSize = 20;
        
        public PatientSearchFilter SearchFilter;
        public UserClinicModel Clinic;
        public ProviderModel Provider;
        public int From;

        /// <summary>
        /// The window end is derived from its start. For example, From 40 gives To 60, and both
        /// values go to the server as fromRecordNum and toRecordNum.
        /// </summary>
        public int To => From + PageSize;

        public PatientSearchCriteria()
        {
            // Creates the filter up front so GetPatients can read it directly. Clinic and Provider
            // stay null and must be set before a search.
            SearchFilter = new PatientSearchFilter();
        }
    }
    
    
    internal class NoteService : BaseService, INoteService
    {
        public NoteService(IPvWebApiClient apiClient) : base(apiClient)
        {
           
        }

        public Task<NoteModel> CreateNote(PatientModel patient, string noteContent)
        {
            // The note text is sent as a plain-text body, and the created note comes back as JSON.
            return _apiClient.PostAsync<string, NoteModel>($"/patients/{patient.Id}/notes",
                MimeTypes.Json<NoteModel>(),
                noteContent,
                MimeTypes.Text());
        }

        public Task<string> GetNote(PatientModel patient, NoteModel note)
        {
            // Same route as GetNoteBytes. Only the accept type differs: here the note is requested
            // as HTML text.
            return  _apiClient.GetAsync<string>($"/patients/{patient.Id}/notes/{note.Key}", MimeTypes.Html());
        }

        public Task<byte[]> GetNoteBytes(PatientModel patient, NoteModel note)
        {
            // Requests the same note as raw bytes by using a binary accept type.
            return _apiClient.GetAsync<byte[]>($"/patients/{patient.Id}/notes/{note.Key}", MimeTypes.Binary());
        }

        public async Task<IEnumerable<NoteModel>> GetNotes(PatientModel patient, bool includeAll)
        {
            // includeAll is passed to the server in the query string, so any filtering happens
            // server-side.
            return await _apiClient.GetAsync<NoteModel[]>($"/patients/{patient.Id}/notes",
                MimeTypes.Json<NoteModel[]>(),
                new QueryParameters().Add("includeAll", includeAll));
        }
    }

    public class PatientService : BaseService, IPatientService
    {
        private readonly IPhotoCache _photoCache;

        public PatientService(IPvWebApiClient apiClient, IPhotoCache photoCache) : base(apiClient)
        {
            _photoCache = photoCache;
        }

        public async Task<byte[]> GetPatientImage(PatientModel patientModel) {
            // The cache is keyed by the patient id as a string, the same key SaveImage uses below.
            var image = _photoCache.GetImage(patientModel.Id.ToString());            
            if (image == null)
            {
                var remoteImageBytes = await _apiClient.GetAsync<byte[]>(
                    string.Format("patients/{0}/photo", patientModel.Id),
                    MimeTypes.Jpeg());
                // A null or empty reply is not cached, so the server is asked again the next time.
                if (remoteImageBytes != null && remoteImageBytes.Length > 0)
                {
                    image = remoteImageBytes;
                    _photoCache.SaveImage(patientModel.Id.ToString(), image);
                }
                else
                {
                    // The default image is not cached either. The result is null if the resource
                    // is not in the assembly.
                    image = ImageDataFromResource("SelleLio.Services.DefaultImage.PNG");
                }
            }
            return image;
        }

        public Task<PatientSearchResult> GetPatients(PatientSearchCriteria searchCriteria, bool active)
        {
            // FilterValue is trimmed, so it must not be null. Pharmacy 0 and isPharmacyUser false
            // are fixed. Results are sorted ascending by the "LastNameFirstName" column.
            return _apiClient.GetAsync(
                string.Format("patient-search"),
                MimeTypes.Json<PatientSearchResult>(),
                new QueryParameters()
                    .Add("filterField", searchCriteria.SearchFilter.FilterType.ToString())
                    .Add("filterValue", searchCriteria.SearchFilter.FilterValue.Trim())
                    .Add("active", active)
                    .Add("provider", searchCriteria.Provider.Id)
                    .Add("clinic", searchCriteria.Clinic.ClinicId)
                    .Add("pharmacy", 0)
                    .Add("isPharmacyUser", false)
                    .Add("fromRecordNum", searchCriteria.From)
                    .Add("toRecordNum", searchCriteria.To)
                    .Add("sortColumn", "LastNameFirstName")
                    .Add("isAscending", true));
        }

        public Task<PatientModel> GetPatient(int patientId)
        {
            return _apiClient.GetAsync<PatientModel>(
                string.Format("/patients/{0}", patientId),
                MimeTypes.Json<PatientModel>());
        }

        public Task<PatientDashboardModel> GetPatientDashboard(PatientModel patientModel)
        {
            // The query asks the server to return the dashboard's rich text in the HTML media
            // type.
            return _apiClient.GetAsync<PatientDashboardModel>(
                url: string.Format("patients/{0}/dashboard", patientModel.Id),
                mimeType: MimeTypes.Json<PatientDashboardModel>(),
                queryParameters: new QueryParameters().Add("richTextMimeType", MimeTypes.Html().MediaType));
        }

        public Task<List<MissedOpioidDoseModel>> GetMissedOpioidDosesInLastWeek(int patientId)
        {
            return _apiClient.GetAsync<List<MissedOpioidDoseModel>>(
                url: string.Format("patients/{0}/missed-doses-last-week", patientId),
                mimeType: MimeTypes.Json<List<MissedOpioidDoseModel>>());
        }

        private byte[] ImageDataFromResource(string resourceName)
        {
            SR.Assembly assembly = typeof(PatientService).GetTypeInfo().Assembly;

            byte[] result = null;
            using (System.IO.Stream resource = assembly.GetManifestResourceStream(resourceName))
            {
                if (resource != null)
                {
                    long size = resource.Length;
                    // The array is sized to the whole resource stream and filled with a single
                    // read.
                    result = new byte[size];
                    resource.Read(result, 0, (int)size);
                }
            }
            return result;
        }

        /// <summary>
        /// Callers await the returned task, which carries any failure of the post. It sends no
        /// body and expects no body back; the only input is the active flag in the query.
        /// </summary>
        public Task UpdatePatientActivation(int patientId, bool active)
        {
            return _apiClient.PostAsync<VoidType, VoidType>(
                url: string.Format("/patients/{0}/activate-deactivate", patientId),
                accept: MimeTypes.None(),
                content: default(VoidType),
                contentType: MimeTypes.None(),
                queryParameters: new QueryParameters().Add("active", active));
        }
    }
}
