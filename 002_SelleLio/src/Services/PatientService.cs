using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelleLio.APIClient;
using SelleLio.Models;


namespace SelleLio.Services
{
    /// <summary>
    /// Paging window for patient search; To is From plus 20, e.g. From 40 gives To 60.
    /// </summary>
    public class PatientSearchCriteria
    {
        public static readonly int PageSize = 20;
        
        public PatientSearchFilter SearchFilter;
        public UserClinicModel Clinic;
        public ProviderModel Provider;
        public int From;

        public int To => From + PageSize;

        public PatientSearchCriteria()
        {
            SearchFilter = new PatientSearchFilter();
        }
    }
    
    
    /// <summary>
    /// Reads and creates patient notes.
    /// </summary>
    internal class NoteService : BaseService, INoteService
    {
        public NoteService(IPvWebApiClient apiClient) : base(apiClient)
        {
           
        }

        public Task<NoteModel> CreateNote(PatientModel patient, string noteContent)
        {
            // The note text is sent as plain text, not JSON.
            return _apiClient.PostAsync<string, NoteModel>($"/patients/{patient.Id}/notes",
                MimeTypes.Json<NoteModel>(),
                noteContent,
                MimeTypes.Text());
        }

        /// <summary>
        /// Same address as GetNoteBytes; the requested type picks HTML or binary content.
        /// </summary>
        public Task<string> GetNote(PatientModel patient, NoteModel note)
        {
            return  _apiClient.GetAsync<string>($"/patients/{patient.Id}/notes/{note.Key}", MimeTypes.Html());
        }

        public Task<byte[]> GetNoteBytes(PatientModel patient, NoteModel note)
        {
            return _apiClient.GetAsync<byte[]>($"/patients/{patient.Id}/notes/{note.Key}", MimeTypes.Binary());
        }

        public async Task<IEnumerable<NoteModel>> GetNotes(PatientModel patient, bool includeAll)
        {
            // includeAll is sent as a query value so the server decides which notes come back.
            return await _apiClient.GetAsync<NoteModel[]>($"/patients/{patient.Id}/notes",
                MimeTypes.Json<NoteModel[]>(),
                new QueryParameters().Add("includeAll", includeAll));
        }
    }
}
