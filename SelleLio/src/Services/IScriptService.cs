/*
 * Declares the asynchronous operations on prescription scripts for the Methadone, Suboxone and
 * general families, with cannabinoid scripts appearing in signing, printing and faxing. Prefill
 * and warning calls take a draft create model before the create call saves it. Unsigned scripts
 * are then listed and signed, either automatically or with signature bytes the caller supplies.
 * Printing, faxing and cancelling are addressed by patient and script ids rather than by models.
 */
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    public interface IScriptService
    {
        // Opioid Drug Script
        Task<IEnumerable<OpioidScriptModel>> GetOpioidScripts(PatientModel patientModel, bool includeAll);

        // General Drug Script
        Task<IEnumerable<GeneralScriptModel>> GetGeneralScripts(PatientModel patientModel, bool includeAll);

        // Create Scripts
        Task CreateMethadoneScript(PatientModel patientModel, MethadoneScriptCreateModel scriptModel);
        /// <summary>
        /// The Methadone and Suboxone create calls take the patient, but the general one reads
        /// everything from its model.
        /// </summary>
        Task CreateSuboxoneScript(PatientModel patientModel, SuboxoneScriptCreateModel scriptModel);
        Task CreateGeneralScript(GeneralScriptCreateModel scriptModel);

        // Script Defaults and Warnings
        Task<MethadoneScriptPrefillModel> GetMethadoneScriptPrefillInfo(PatientModel patientModel);
        /// <summary>
        /// Suboxone and general prefill follow the Methadone call, each keyed by the patient model.
        /// </summary>
        Task<SuboxoneScriptPrefillModel> GetSuboxoneScriptPrefillInfo(PatientModel patientModel);
        Task<GeneralScriptPrefillModel> GetGeneralScriptPrefillInfo(PatientModel patientModel);
        /// <summary>
        /// Warnings are checked against the draft before it is created.
        /// </summary>
        Task<MethadoneScriptWarningInfo> GetMethadoneScriptWarningInfo(PatientModel patientModel, MethadoneScriptCreateModel scriptModel);
        /// <summary>
        /// Warning checks are declared for Methadone and Suboxone drafts but not for general ones.
        /// </summary>
        Task<SuboxoneScriptWarningInfo> GetSuboxoneScriptWarningInfo(PatientModel patientModel, SuboxoneScriptCreateModel scriptModel);

        // Download Signature Images
        Task<byte[]> GetMethadoneScriptSignature(PatientModel patientModel, OpioidScriptModel scriptModel);
        /// <summary>
        /// Both opioid families take the shared OpioidScriptModel and return the signature image as
        /// raw bytes.
        /// </summary>
        Task<byte[]> GetSuboxoneScriptSignature(PatientModel patientModel, OpioidScriptModel scriptModel);
        /// <summary>
        /// Takes GeneralScriptModel, the type that GetGeneralScripts returns.
        /// </summary>
        Task<byte[]> GetGeneralScriptSignature(PatientModel patientModel, GeneralScriptModel scriptModel);

        // Unsigned Script List
        Task<IEnumerable<UnsignedScriptModel>> GetUnsignedScripts();

        // Cancel drug scripts
        Task<CancelMethadoneScriptPrefillModel> GetCancelMethadoneScriptInfo(PatientModel patientModel, MethadoneScriptModel scriptModel);
        /// <summary>
        /// Cancel prefill takes the family-specific script model, not the OpioidScriptModel used
        /// for signature downloads.
        /// </summary>
        Task<CancelSuboxoneScriptPrefillModel> GetCancelSuboxoneScriptPrefillInfo(PatientModel patientModel, SuboxoneScriptModel scriptModel);
        
        // Sign Scripts
        Task AutosignMethadoneScript(UnsignedMethadoneScriptModel scriptModel);
        /// <summary>
        /// Autosign calls take a family-specific unsigned model and no signature bytes, while the
        /// Sign calls below take the shared UnsignedScriptModel plus signature bytes.
        /// </summary>
        Task AutosignSuboxoneScript(UnsignedSuboxoneScriptModel scriptModel);
        Task AutosignGeneralScript(UnsignedGeneralScriptModel scriptModel);
        Task AutosignCannabinoidScript(UnsignedCannabinoidScriptModel scriptModel);
        /// <summary>
        /// The script family is picked by which Sign method is called, because all four share
        /// UnsignedScriptModel.
        /// </summary>
        Task SignMethadoneScript(UnsignedScriptModel scriptModel, byte[] signature);
        Task SignSuboxoneScript(UnsignedScriptModel scriptModel, byte[] signature);
        Task SignGeneralScript(UnsignedScriptModel scriptModel, byte[] signature);
        Task SignCannabinoidScript(UnsignedScriptModel scriptModel, byte[] signature);

        // Print / Fax Scripts
        Task PrintMethadoneScript(int patientId, int scriptId, bool printAssociatedScripts);
        /// <summary>
        /// Only the opioid families take an associated-scripts flag; the general and cannabinoid
        /// calls take just the two ids.
        /// </summary>
        Task PrintSuboxoneScript(int patientId, int scriptId, bool printAssociatedScripts);
        Task PrintGeneralScript(int patientId, int scriptId);
        Task PrintCannabinoidScript(int patientId, int scriptId);
        /// <summary>
        /// Fax calls take the same arguments as the print calls for each family.
        /// </summary>
        Task FaxMethadoneScript(int patientId, int scriptId, bool faxAssociatedScripts);
        Task FaxSuboxoneScript(int patientId, int scriptId, bool faxAssociatedScripts);
        Task FaxGeneralScript(int patientId, int scriptId);
        Task FaxCannabinoidScript(int patientId, int scriptId);

        // Cancel unsigned scripts
        Task CancelMethadoneScript(int patientId, int scriptId, CancelScriptModel cancelScriptModel);
        /// <summary>
        /// Methadone and Suboxone cancellations share CancelScriptModel, while general
        /// cancellations use GeneralScriptCancelModel.
        /// </summary>
        Task CancelSuboxoneScript(int patientId, int scriptId, CancelScriptModel cancelScriptModel);
        Task CancelGeneralMedsScript(int patientId, int scriptId, GeneralScriptCancelModel cancelScriptModel);

        // General Script
        Task<List<GeneralScriptCancelType>> GetGeneralScriptCancelTypeList();
        /// <summary>
        /// Scans free-text script comments for medications the service recognizes.
        /// </summary>
        Task<List<AutoDetectedMedicationModel>> FindMedsInCommentBasedScript(int patientId,string commentBasedScript);
        
        /// <summary>
        /// Quick meds are fetched with no patient or script argument.
        /// </summary>
        Task<List<QuickMedModel>> GetQuickMeds();
        /// <summary>
        /// Comments are looked up by patient and medication id, and AddOrUpdateMedicationComment
        /// writes one back as a whole model.
        /// </summary>
        Task<MedicationCommentModel> GetMedicationComment(int patientId, int medicationId);
        Task AddOrUpdateMedicationComment(MedicationCommentModel model);

        /// <summary>
        /// Returns the description as a string for one script, keyed by patient and script id.
        /// </summary>
        Task<string> GetMedicationDescriptionForScript(int patientId, int scriptId);
    }
}
