/*
 * Turns each prescription action into one HTTP call on the shared API client, building the
 * endpoint path from the patient id and, for actions on an existing script, the script id. Most of
 * the path is the same for every kind, and the segment after "scripts" (methadone, suboxone,
 * general or cannabinoid) selects the endpoint. The usual order for a draft is prefill info, then
 * warning info, then create. Signing, fax, print and cancel act on scripts that already exist. No
 * method keeps state between calls, and each one returns the client's task.
 */
using SelleLio.APIClient;
using SelleLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleLio.Services
{
    /// <summary>
    /// Wraps the web API's prescription endpoints for the methadone, suboxone, general and
    /// cannabinoid script kinds. Each endpoint path is built from the patient id and, where needed,
    /// the script id, so every model passed in must be non-null.
    /// </summary>
    public class ScriptService : BaseService, IScriptService
    {
        /// <summary>
        /// The client goes to BaseService, and every method here reaches it through the inherited
        /// _apiClient field.
        /// </summary>
        public ScriptService(IPvWebApiClient apiClient) : base(apiClient)
        {
        }

        /// <summary>
        /// This method is async because a Task of an array cannot be returned where a Task of
        /// IEnumerable is declared. Awaiting the array lets it be returned as the enumerable.
        /// </summary>
        public async Task<IEnumerable<UnsignedScriptModel>> GetUnsignedScripts()
        {
            return await _apiClient.GetAsync<UnsignedScriptModel[]>(
                url: "/scripts/unsigned",
                mimeType: MimeTypes.Json<UnsignedScriptModel[]>());
        }

        /// <summary>
        /// Posts the script as JSON with no Accept type. Only completion of the task is exposed, so
        /// the response body is not given to the caller.
        /// </summary>
        public Task CreateMethadoneScript(PatientModel patientModel, MethadoneScriptCreateModel scriptModel)
        {
            // The method is not async, so a null patientModel or scriptModel throws a
            // NullReferenceException at the call, before any task exists. The async getters would
            // fault the returned task instead. For patient Id 42 the URL is
            // "/patients/42/scripts/methadone".
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/methadone", patientModel.Id),
                accept: MimeTypes.None(),
                content: scriptModel,
                contentType: MimeTypes.Json<MethadoneScriptCreateModel>());
        }

        /// <summary>
        /// Mirrors CreateMethadoneScript, but the suboxone create model goes to the suboxone
        /// segment.
        /// </summary>
        public Task CreateSuboxoneScript(PatientModel patientModel, SuboxoneScriptCreateModel scriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/suboxone", patientModel.Id),
                accept: MimeTypes.None(),
                content: scriptModel,
                contentType: MimeTypes.Json<SuboxoneScriptCreateModel>());
        }

        /// <summary>
        /// Unlike the other create calls, the patient id comes from the script model itself rather
        /// than from a separate patient argument.
        /// </summary>
        public Task CreateGeneralScript(GeneralScriptCreateModel scriptModel)
        {
            // With PatientId 42 the URL is "/patients/42/scripts/general". Whatever id the model
            // holds picks the patient the script is filed under.
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/general", scriptModel.PatientId),
                accept: MimeTypes.None(),
                content: scriptModel,
                contentType: MimeTypes.Json<GeneralScriptCreateModel>());
        }

        /// <summary>
        /// For patient Id 42 the path is "patients/42/scripts/methadone/prefill-info". The result
        /// seeds a new methadone script before the create call.
        /// </summary>
        public Task<MethadoneScriptPrefillModel> GetMethadoneScriptPrefillInfo(PatientModel patientModel)
        {
            return _apiClient.GetAsync<MethadoneScriptPrefillModel>(
                url: string.Format("patients/{0}/scripts/methadone/prefill-info", patientModel.Id),
                mimeType: MimeTypes.Json<MethadoneScriptPrefillModel>());
        }

        /// <summary>
        /// Only scriptModel.Id is read. The body comes back as raw bytes under a JPEG Accept type,
        /// not as JSON.
        /// </summary>
        public Task<byte[]> GetMethadoneScriptSignature(PatientModel patientModel, OpioidScriptModel scriptModel)
        {
            return _apiClient.GetAsync<byte[]>(
                url: string.Format("patients/{0}/scripts/methadone/{1}/signature", patientModel.Id, scriptModel.Id),
                mimeType: MimeTypes.Jpeg());
        }

        /// <summary>
        /// Posts the draft script and receives the warnings for it before it is created.
        /// </summary>
        public Task<MethadoneScriptWarningInfo> GetMethadoneScriptWarningInfo(PatientModel patientModel, MethadoneScriptCreateModel scriptModel)
        {
            // It takes the same MethadoneScriptCreateModel as CreateMethadoneScript, so a caller
            // can check warnings on the exact model it is about to create. Unlike the create call,
            // this overload asks for JSON back and returns the deserialized warnings.
            return _apiClient.PostAsync<MethadoneScriptCreateModel, MethadoneScriptWarningInfo>(
                url: string.Format("/patients/{0}/scripts/methadone/warning-info", patientModel.Id),
                accept: MimeTypes.Json<MethadoneScriptWarningInfo>(),
                content: scriptModel,
                contentType: MimeTypes.Json<MethadoneScriptCreateModel>());
        }

        /// <summary>
        /// includeAll is passed through to the server, which chooses which scripts to return.
        /// </summary>
        public async Task<IEnumerable<OpioidScriptModel>> GetOpioidScripts(PatientModel patientModel, bool includeAll)
        {
            // Awaited so that the returned array can be handed back as the declared IEnumerable.
            // The includeAll flag goes on the query string, not in the path.
            return await _apiClient.GetAsync<OpioidScriptModel[]>(
                url: string.Format("patients/{0}/scripts/opioid", patientModel.Id),
                mimeType: MimeTypes.Json<OpioidScriptModel[]>(),
                queryParameters: new QueryParameters()
                    .Add("includeAll", includeAll));
        }

        /// <summary>
        /// Same shape as GetOpioidScripts, but it uses the general segment and deserializes
        /// GeneralScriptModel items.
        /// </summary>
        public async Task<IEnumerable<GeneralScriptModel>> GetGeneralScripts(PatientModel patientModel, bool includeAll)
        {
            return await _apiClient.GetAsync<GeneralScriptModel[]>(
                url: string.Format("patients/{0}/scripts/general", patientModel.Id),
                mimeType: MimeTypes.Json<GeneralScriptModel[]>(),
                queryParameters: new QueryParameters()
                    .Add("includeAll", includeAll));
        }

        /// <summary>
        /// Suboxone counterpart of the methadone prefill call. Only patientModel.Id is read.
        /// </summary>
        public Task<SuboxoneScriptPrefillModel> GetSuboxoneScriptPrefillInfo(PatientModel patientModel)
        {
            return _apiClient.GetAsync<SuboxoneScriptPrefillModel>(
                url: string.Format("patients/{0}/scripts/suboxone/prefill-info", patientModel.Id),
                mimeType: MimeTypes.Json<SuboxoneScriptPrefillModel>());
        }

        /// <summary>
        /// General counterpart of the prefill calls. Its result type is GeneralScriptPrefillModel.
        /// </summary>
        public Task<GeneralScriptPrefillModel> GetGeneralScriptPrefillInfo(PatientModel patientModel)
        {
            return _apiClient.GetAsync<GeneralScriptPrefillModel>(
                url: string.Format("patients/{0}/scripts/general/prefill-info", patientModel.Id),
                mimeType: MimeTypes.Json<GeneralScriptPrefillModel>());
        }

        /// <summary>
        /// This takes an OpioidScriptModel, the same type as the methadone signature call. Only the
        /// suboxone segment of the path differs.
        /// </summary>
        public Task<byte[]> GetSuboxoneScriptSignature(PatientModel patientModel, OpioidScriptModel scriptModel)
        {
            return _apiClient.GetAsync<byte[]>(
                url: string.Format("patients/{0}/scripts/suboxone/{1}/signature", patientModel.Id, scriptModel.Id),
                mimeType: MimeTypes.Jpeg());
        }

        /// <summary>
        /// This takes a GeneralScriptModel, not an opioid one. The bytes are again fetched with a
        /// JPEG Accept type.
        /// </summary>
        public Task<byte[]> GetGeneralScriptSignature(PatientModel patientModel, GeneralScriptModel scriptModel)
        {
            return _apiClient.GetAsync<byte[]>(
                url: string.Format("patients/{0}/scripts/general/{1}/signature", patientModel.Id, scriptModel.Id),
                mimeType: MimeTypes.Jpeg());
        }

        /// <summary>
        /// Suboxone version of the warning check. It is typed on the same create model that
        /// CreateSuboxoneScript posts.
        /// </summary>
        public Task<SuboxoneScriptWarningInfo> GetSuboxoneScriptWarningInfo(PatientModel patientModel, SuboxoneScriptCreateModel scriptModel)
        {
            return _apiClient.PostAsync<SuboxoneScriptCreateModel, SuboxoneScriptWarningInfo>(
                url: string.Format("/patients/{0}/scripts/suboxone/warning-info", patientModel.Id),
                accept: MimeTypes.Json<SuboxoneScriptWarningInfo>(),
                content: scriptModel,
                contentType: MimeTypes.Json<SuboxoneScriptCreateModel>());
        }

        /// <summary>
        /// This is a GET, so nothing is cancelled. With patient 42 and script 7 it reads
        /// "patients/42/scripts/methadone/7/cancel-info", and the result can feed the later
        /// CancelMethadoneScript call.
        /// </summary>
        public Task<CancelMethadoneScriptPrefillModel> GetCancelMethadoneScriptInfo(PatientModel patientModel, MethadoneScriptModel scriptModel)
        {
            return _apiClient.GetAsync<CancelMethadoneScriptPrefillModel>(
                url: string.Format("patients/{0}/scripts/methadone/{1}/cancel-info", patientModel.Id, scriptModel.Id),
                mimeType: MimeTypes.Json<CancelMethadoneScriptPrefillModel>());
        }

        /// <summary>
        /// Suboxone counterpart of the cancel-info fetch. Only the two ids are read from the
        /// models.
        /// </summary>
        public Task<CancelSuboxoneScriptPrefillModel> GetCancelSuboxoneScriptPrefillInfo(PatientModel patientModel, SuboxoneScriptModel scriptModel)
        {
            return _apiClient.GetAsync<CancelSuboxoneScriptPrefillModel>(
                url: string.Format("patients/{0}/scripts/suboxone/{1}/cancel-info", patientModel.Id, scriptModel.Id),
                mimeType: MimeTypes.Json<CancelSuboxoneScriptPrefillModel>());
        }

        /// <summary>
        /// Auto-sign sends no request body, only a JSON Accept type. The patient comes from the
        /// nested Patient, which must be set.
        /// </summary>
        public Task AutosignMethadoneScript(UnsignedMethadoneScriptModel scriptModel)
        {
            // With Patient.Id 42 and Id 7 the URL is "/patients/42/scripts/methadone/7/auto-sign".
            // A null Patient throws at the call, before the task is created.
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/methadone/{1}/auto-sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// Same auto-sign pattern as methadone, with the suboxone segment.
        /// </summary>
        public Task AutosignSuboxoneScript(UnsignedSuboxoneScriptModel scriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/suboxone/{1}/auto-sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// Same auto-sign pattern, with the general segment.
        /// </summary>
        public Task AutosignGeneralScript(UnsignedGeneralScriptModel scriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/general/{1}/auto-sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// Same auto-sign pattern, with the cannabinoid segment. This class has no create or fetch
        /// calls for cannabinoid scripts, only auto-sign, sign, fax and print.
        /// </summary>
        public Task AutosignCannabinoidScript(UnsignedCannabinoidScriptModel scriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/cannabinoid/{1}/auto-sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// The signature is posted as the only field of an anonymous object. Newtonsoft.Json writes
        /// a byte array as a base64 string.
        /// </summary>
        public Task SignMethadoneScript(UnsignedScriptModel scriptModel, byte[] signature)
        {
            // The anonymous type has no name to pass, so the content type is declared for object.
            // The body is a single field named "signature", taken from the parameter name.
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/methadone/{1}/sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json(),
                content: new
                {
                    signature,
                },
                contentType: MimeTypes.Json<object>());
        }

        /// <summary>
        /// All four sign methods take the base UnsignedScriptModel, so the model's type does not
        /// select the endpoint. The method called does. A methadone script passed here would be
        /// posted to the suboxone path.
        /// </summary>
        public Task SignSuboxoneScript(UnsignedScriptModel scriptModel, byte[] signature)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/suboxone/{1}/sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json(),
                content: new
                {
                    signature,
                },
                contentType: MimeTypes.Json<object>());
        }

        /// <summary>
        /// General version of the sign call. The body shape is the same as for the other sign
        /// methods.
        /// </summary>
        public Task SignGeneralScript(UnsignedScriptModel scriptModel, byte[] signature)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/general/{1}/sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json(),
                content: new
                {
                    signature,
                },
                contentType: MimeTypes.Json<object>());
        }

        /// <summary>
        /// Cannabinoid version of the sign call. It reads Patient.Id and Id the same way.
        /// </summary>
        public Task SignCannabinoidScript(UnsignedScriptModel scriptModel, byte[] signature)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/cannabinoid/{1}/sign",
                    scriptModel.Patient.Id,
                    scriptModel.Id),
                accept: MimeTypes.Json(),
                content: new
                {
                    signature,
                },
                contentType: MimeTypes.Json<object>());
        }

        /// <summary>
        /// includeAllInSeries set to true asks the server to fax every script in the same series,
        /// not just this one.
        /// </summary>
        public Task FaxSuboxoneScript(int patientId, int scriptId, bool faxAssociatedScripts)
        {
            // The ids are plain ints here, so no model is needed. The argument
            // faxAssociatedScripts is sent under the query name includeAllInSeries.
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/suboxone/{1}/fax", patientId, scriptId),
                accept: MimeTypes.Json(),
                queryParameters: new QueryParameters().Add("includeAllInSeries", faxAssociatedScripts));
        }

        /// <summary>
        /// General scripts have no series option, so only the two ids reach the server.
        /// </summary>
        public Task FaxGeneralScript(int patientId, int scriptId)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/general/{1}/fax", patientId, scriptId),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// Like FaxGeneralScript, this has no series option.
        /// </summary>
        public Task FaxCannabinoidScript(int patientId, int scriptId)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/cannabinoid/{1}/fax", patientId, scriptId),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// Methadone version of the series-aware fax call, with the same includeAllInSeries query
        /// parameter.
        /// </summary>
        public Task FaxMethadoneScript(int patientId, int scriptId, bool faxAssociatedScripts)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/methadone/{1}/fax", patientId, scriptId),
                accept: MimeTypes.Json(),
                queryParameters: new QueryParameters().Add("includeAllInSeries", faxAssociatedScripts));
        }

        /// <summary>
        /// Sends the script to a remote printer. includeAllInSeries covers the whole series, as
        /// with fax.
        /// </summary>
        public Task PrintMethadoneScript(int patientId, int scriptId, bool printAssociatedScripts)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/methadone/{1}/remote-print", patientId, scriptId),
                accept: MimeTypes.Json(),
                queryParameters: new QueryParameters().Add("includeAllInSeries", printAssociatedScripts));
        }

        /// <summary>
        /// Suboxone version of remote print. printAssociatedScripts is sent as includeAllInSeries.
        /// </summary>
        public Task PrintSuboxoneScript(int patientId, int scriptId, bool printAssociatedScripts)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/suboxone/{1}/remote-print", patientId, scriptId),
                accept: MimeTypes.Json(),
                queryParameters: new QueryParameters().Add("includeAllInSeries", printAssociatedScripts));
        }

        /// <summary>
        /// General remote print takes no series flag.
        /// </summary>
        public Task PrintGeneralScript(int patientId, int scriptId)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/general/{1}/remote-print", patientId, scriptId),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// Cannabinoid remote print takes no series flag.
        /// </summary>
        public Task PrintCannabinoidScript(int patientId, int scriptId)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/cannabinoid/{1}/remote-print", patientId, scriptId),
                accept: MimeTypes.Json());
        }

        /// <summary>
        /// The ids form the path and the CancelScriptModel travels as the JSON body. For patient 42
        /// and script 7 the URL is "/patients/42/scripts/methadone/7/cancel".
        /// </summary>
        public Task CancelMethadoneScript(int patientId, int scriptId, CancelScriptModel cancelScriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/methadone/{1}/cancel", patientId, scriptId),
                accept: MimeTypes.Json(),
                content: cancelScriptModel,
                contentType: MimeTypes.Json<CancelScriptModel>());
        }

        /// <summary>
        /// Suboxone cancel uses the same CancelScriptModel type as methadone, with only the path
        /// segment changed.
        /// </summary>
        public Task CancelSuboxoneScript(int patientId, int scriptId, CancelScriptModel cancelScriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("/patients/{0}/scripts/suboxone/{1}/cancel", patientId, scriptId),
                accept: MimeTypes.Json(),
                content: cancelScriptModel,
                contentType: MimeTypes.Json<CancelScriptModel>());
        }

        /// <summary>
        /// Unlike the opioid cancel paths, this one has no leading slash. The general cancel uses
        /// its own cancel model.
        /// </summary>
        public Task CancelGeneralMedsScript(int patientId, int scriptId, GeneralScriptCancelModel cancelScriptModel)
        {
            return _apiClient.PostAsync(
                url: string.Format("patients/{0}/scripts/general/{1}/cancel", patientId, scriptId),
                accept: MimeTypes.Json(),
                content: cancelScriptModel,
                contentType: MimeTypes.Json<GeneralScriptCancelModel>());
        }

        /// <summary>
        /// The reasons come from a fixed list the server holds, not one per patient. The list is
        /// suited to filling the GeneralScriptCancelModel used by CancelGeneralMedsScript.
        /// </summary>
        public Task<List<GeneralScriptCancelType>> GetGeneralScriptCancelTypeList()
        {
            // The format string has no placeholders, so string.Format returns it unchanged.
            return _apiClient.GetAsync<List<GeneralScriptCancelType>>(
                url: string.Format("patients/scripts/general/cancel-types"),
                mimeType: MimeTypes.Json<List<GeneralScriptCancelType>>());
        }

        /// <summary>
        /// Posts the free-text script as a JSON string and gets back the medications the server
        /// finds in it.
        /// </summary>
        public Task<List<AutoDetectedMedicationModel>> FindMedsInCommentBasedScript(int patientId, string commentBasedScript)
        {
            // The patient id only places the request in the path. The whole free text is the
            // request body, and the response is deserialized into a list.
            return _apiClient.PostAsync<string, List<AutoDetectedMedicationModel>>(
                url: string.Format("patients/{0}/scripts/general/detected-meds", patientId),
                accept: MimeTypes.Json<List<AutoDetectedMedicationModel>>(),
                content: commentBasedScript,
                contentType: MimeTypes.Json<string>());
        }

        /// <summary>
        /// No patient or script id is involved. The path sits directly under "scripts".
        /// </summary>
        public Task<List<QuickMedModel>> GetQuickMeds()
        {
            // As with the cancel-type list, string.Format here has no arguments and passes the
            // path through unchanged.
            return _apiClient.GetAsync<List<QuickMedModel>>(
                url: string.Format("scripts/quick-meds"),
                mimeType: MimeTypes.Json<List<QuickMedModel>>());
        }

        /// <summary>
        /// medicationId fills the path slot that other general calls use for a script id. With
        /// patient 42 and medication 9 the path is "patients/42/scripts/general/9/comment".
        /// </summary>
        public Task<MedicationCommentModel> GetMedicationComment(int patientId, int medicationId)
        {
            return _apiClient.GetAsync<MedicationCommentModel>(
                url: string.Format("patients/{0}/scripts/general/{1}/comment", patientId, medicationId),
                mimeType: MimeTypes.Json<MedicationCommentModel>());
        }

        /// <summary>
        /// A single endpoint both adds and updates a comment; the server decides which from the
        /// model. Any response body is discarded, since the result type is VoidType.
        /// </summary>
        public Task AddOrUpdateMedicationComment(MedicationCommentModel model)
        {
            // No patient id appears in the path, so the server must find the patient or medication
            // from the posted model.
            return _apiClient.PostAsync<MedicationCommentModel, VoidType>(
                url: string.Format("patients/scripts/general/medication-comment"),
                accept: MimeTypes.Json(),
                content: model,
                contentType: MimeTypes.Json<MedicationCommentModel>());
        }

        /// <summary>
        /// The description comes back as a single string, requested with a JSON Accept type for
        /// string.
        /// </summary>
        public Task<string> GetMedicationDescriptionForScript(int patientId, int scriptId)
        {
            // For patient 42 and script 7 the path is
            // "patients/42/scripts/general/7/med-description".
            return _apiClient.GetAsync<string>(
                url: string.Format("patients/{0}/scripts/general/{1}/med-description", patientId, scriptId),
                mimeType: MimeTypes.Json<string>());
        }
    }
}
