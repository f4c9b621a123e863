/*
 * Note operations for a patient: list notes with an includeAll flag, get one note as text or as
 * raw bytes, and create a note from content text.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using SelleLio.Models;

namespace SelleLio.Services
{
    public interface INoteService
    {
        Task<IEnumerable<NoteModel>> GetNotes(PatientModel patient, bool includeAll);
        Task<string> GetNote(PatientModel patient, NoteModel note);
        Task<byte[]> GetNoteBytes(PatientModel patient, NoteModel note);
        Task<NoteModel> CreateNote(PatientModel patient, string noteContent);
    }
}
