// Stands in for the clinic's web API, which cannot be had here: scripts of every kind (unsigned
// list, signing, fax and print, opioid and general scripts: list, prefill, warnings, create, cancel)
// and the pharmacies, quick meds, medication detection and comments they use.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SelleLio.Infrastructure.Types;
using SelleLio.Models;

namespace WebApi
{
    public static class ScriptRoutes
    {
        const string Kinds = "{kind:regex(^(methadone|suboxone|general|cannabinoid)$)}";

        public static void Map(WebApplication app)
        {
            MapSigning(app);
            MapOpioid(app);
            MapGeneral(app);

            app.MapGet("/pharmacies", () =>
            {
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    return Wire.Json(store.Pharmacies.Where(p => p.Active).OrderBy(p => p.Name).ToList());
                }
            });

            app.MapGet("/scripts/quick-meds", () => Wire.Json(WebApiServer.Store.QuickMeds));
        }

        /// <summary>
        /// The unsigned list, auto-sign, sign with a drawn signature, the signature image, fax and
        /// remote print: for every kind.
        /// </summary>
        static void MapSigning(WebApplication app)
        {
            // The signed-in user's scripts waiting for their signature, oldest first.
            app.MapGet("/scripts/unsigned", (HttpContext context) =>
            {
                var user = context.SignedIn();
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    return Wire.Json(store.Scripts
                        .Where(s => !s.IsSigned && !s.IsCancelled && s.ProviderId == user.Id && store.PatientOf(user, s.PatientId) != null)
                        .OrderBy(s => s.CreatedDate).ThenBy(s => s.Id)
                        .Select(s => store.ToUnsignedModel(s, user)).ToArray());
                }
            });

            app.MapPost("/patients/{p:int}/scripts/" + Kinds + "/{s:int}/auto-sign", (HttpContext context, int p, string kind, int s) =>
                AutoSign(context, p, kind, s));

            // Body: {"signature": "<base64 PNG>"}.
            app.MapPost("/patients/{p:int}/scripts/" + Kinds + "/{s:int}/sign", async (HttpContext context, int p, string kind, int s) =>
            {
                byte[] signature = null;
                try
                {
                    var body = await Wire.Read<JObject>(context.Request);
                    string text = body?.GetValue("signature", StringComparison.OrdinalIgnoreCase)?.Value<string>();
                    signature = string.IsNullOrEmpty(text) ? null : Convert.FromBase64String(text);
                }
                catch (Exception e) when (e is FormatException || e is Newtonsoft.Json.JsonException || e is InvalidCastException)
                {
                }
                if (signature == null || signature.Length < 8 || signature[0] != 0x89 || signature[1] != (byte)'P' || signature[2] != (byte)'N' || signature[3] != (byte)'G')
                {
                    return Wire.Error(400, "The signature must be a PNG image");
                }
                return WithScript(context, p, kind, s, (store, script) =>
                {
                    string problem = CheckSigner(context.SignedIn(), script);
                    if (problem != null)
                    {
                        return Wire.Error(400, problem);
                    }
                    foreach (var member in store.Series(script))
                    {
                        member.IsSigned = true;
                        member.Signature = signature;
                    }
                    return Wire.Json(new { script.Id, script.IsSigned });
                });
            });

            app.MapGet("/patients/{p:int}/scripts/" + Kinds + "/{s:int}/signature", (HttpContext context, int p, string kind, int s) =>
                WithScript(context, p, kind, s, (store, script) => !script.IsSigned
                    ? Wire.Error(404, "The script is not signed")
                    : Results.Bytes(script.Signature ?? Array.Empty<byte>(), SignatureType(script.Signature))));

            app.MapPost("/patients/{p:int}/scripts/" + Kinds + "/{s:int}/fax", (HttpContext context, int p, string kind, int s) =>
                Deliver(context, p, kind, s, "Fax"));

            app.MapPost("/patients/{p:int}/scripts/" + Kinds + "/{s:int}/remote-print", (HttpContext context, int p, string kind, int s) =>
                Deliver(context, p, kind, s, "RemotePrint"));
        }

        static IResult AutoSign(HttpContext context, int p, string kind, int s) =>
            WithScript(context, p, kind, s, (store, script) =>
            {
                var user = context.SignedIn();
                string problem = CheckSigner(user, script);
                if (problem != null)
                {
                    return Wire.Error(400, problem);
                }
                if (!user.CanAutoSign || !script.AllowAutoSign)
                {
                    return Wire.Error(403, "This script cannot be auto-signed");
                }
                foreach (var member in store.Series(script))
                {
                    member.IsSigned = true;
                    member.Signature = user.SignatureImage;
                }
                return Wire.Json(new { script.Id, script.IsSigned });
            });

        static string CheckSigner(StoreUser user, StoreScript script) =>
            script.IsSigned ? "The script is already signed"
            : script.IsCancelled ? "The script is cancelled"
            : script.ProviderId != user.Id ? "Only the script's provider can sign it"
            : null;

        static string SignatureType(byte[] image) => image != null && image.Length > 1 && image[0] == 0x89 ? "image/png" : "image/jpeg";

        /// <summary>
        /// A fax to the pharmacy or a print on the clinic's printer, of the script or (with
        /// includeAllInSeries) its whole series; each counts in the script's PrintCount.
        /// </summary>
        static IResult Deliver(HttpContext context, int p, string kind, int s, string how) =>
            WithScript(context, p, kind, s, (store, script) =>
            {
                bool series = context.Request.Flag("includeAllInSeries");
                var scripts = series ? store.Series(script) : new List<StoreScript> { script };
                foreach (var one in scripts)
                {
                    if (!one.IsSigned)
                    {
                        return Wire.Error(400, "Script " + one.ScriptKey + " is not signed");
                    }
                    if (one.IsCancelled)
                    {
                        return Wire.Error(400, "Script " + one.ScriptKey + " is cancelled");
                    }
                    var info = store.PrintInfo(one);
                    if (how == "Fax" ? !info.IsFaxable : !info.IsRemotePrintable)
                    {
                        return Wire.Error(400, how == "Fax" ? "The pharmacy of " + one.ScriptKey + " has no fax number" : "The clinic has no remote printer");
                    }
                }
                foreach (var one in scripts)
                {
                    one.PrintCount++;
                    store.Deliveries.Add(new ScriptDelivery
                    {
                        ScriptId = one.Id,
                        ScriptKey = one.ScriptKey,
                        Kind = how,
                        To = how == "Fax" ? store.Pharmacy(one.PharmacyId).Fax : store.Clinic(one.ClinicId).ClinicName,
                        UserId = context.SignedIn().Id,
                        Time = DateTime.Now,
                    });
                }
                return Wire.Json(scripts.Select(one => new { one.Id, one.ScriptKey, one.PrintCount }).ToList());
            });

        /// <summary>
        /// Runs <paramref name="reply"/> under the store's lock for a script of that kind and
        /// patient (one the user may see), or answers 404.
        /// </summary>
        static IResult WithScript(HttpContext context, int p, string kind, int s, Func<Store, StoreScript, IResult> reply) =>
            PatientRoutes.WithPatient(context, p, patient =>
            {
                var store = WebApiServer.Store;
                var script = store.Scripts.FirstOrDefault(x => x.Id == s && x.PatientId == p && x.Type.ToString().Equals(kind, StringComparison.OrdinalIgnoreCase));
                return script == null ? Wire.NotFound("Script") : reply(store, script);
            });

        /// <summary>
        /// Methadone and suboxone scripts: list, prefill, warnings, create, cancel-info and cancel.
        /// </summary>
        static void MapOpioid(WebApplication app)
        {
            // Current and recent (ended in the last 30 days) scripts, or with includeAll every one; newest first.
            app.MapGet("/patients/{p:int}/scripts/opioid", (HttpContext context, int p) =>
                PatientRoutes.WithPatient(context, p, patient =>
                {
                    if (!context.SignedIn().Permissions.CanViewPatientOpioidScripts)
                    {
                        return Wire.Error(403, "You may not view opioid scripts");
                    }
                    var store = WebApiServer.Store;
                    bool all = context.Request.Flag("includeAll");
                    return Wire.Json(store.Scripts
                        .Where(s => s.PatientId == p && s.IsOpioid && (all || s.ActualEndDate >= DateTime.Today.AddDays(-30)))
                        .OrderByDescending(s => s.StartDate).ThenByDescending(s => s.Id)
                        .Select(store.ToOpioidModel).ToArray());
                }));

            app.MapGet("/patients/{p:int}/scripts/{kind:regex(^(methadone|suboxone)$)}/prefill-info", (HttpContext context, int p, string kind) =>
                PatientRoutes.WithPatient(context, p, patient =>
                    Wire.Json(WebApiServer.Store.OpioidPrefill(context.SignedIn(), patient, Kind(kind)))));

            app.MapPost("/patients/{p:int}/scripts/{kind:regex(^(methadone|suboxone)$)}/warning-info", async (HttpContext context, int p, string kind) =>
            {
                OpioidScriptCreateModel model = Kind(kind) == ScriptDrugType.Methadone
                    ? await Wire.Read<MethadoneScriptCreateModel>(context.Request)
                    : await Wire.Read<SuboxoneScriptCreateModel>(context.Request);
                return PatientRoutes.WithPatient(context, p, patient =>
                {
                    var store = WebApiServer.Store;
                    string problem = store.CheckOpioidDraft(context.SignedIn(), patient, Kind(kind), model);
                    return problem != null ? Wire.Error(400, problem) : Wire.Json(store.OpioidWarnings(patient, Kind(kind), model));
                });
            });

            app.MapPost("/patients/{p:int}/scripts/{kind:regex(^(methadone|suboxone)$)}", async (HttpContext context, int p, string kind) =>
            {
                OpioidScriptCreateModel model = Kind(kind) == ScriptDrugType.Methadone
                    ? await Wire.Read<MethadoneScriptCreateModel>(context.Request)
                    : await Wire.Read<SuboxoneScriptCreateModel>(context.Request);
                return PatientRoutes.WithPatient(context, p, patient =>
                {
                    var store = WebApiServer.Store;
                    var user = context.SignedIn();
                    string problem = store.CheckOpioidDraft(user, patient, Kind(kind), model);
                    if (problem != null)
                    {
                        return Wire.Error(400, problem);
                    }
                    var script = new StoreScript
                    {
                        Id = store.NextScriptId(),
                        Type = Kind(kind),
                        PatientId = p,
                        ProviderId = model.ProviderId,
                        ClinicId = model.ClinicId,
                        PharmacyId = model.PharmacyId,
                        Comments = model.Comments,
                        CreatedDate = DateTime.Now,
                        StartDate = model.StartDate.Date,
                        EndDate = model.EndDate.Date,
                        Days = (model.EndDate.Date - model.StartDate.Date).Days + 1,
                        DrugType = model.DrugType,
                        DoseInterval = model.DoseInterval,
                        Dose1 = model.Dose1,
                        Dose2 = model.Dose2,
                        Dose3 = model.Dose3,
                        Dose4 = model.Dose4,
                        DispenseInstructions = model.DispenseInstructions,
                        ScriptBreak = model.ScriptBreak,
                        MonitorDays = model.MonitorDays,
                    };
                    store.AddScript(script, user, model.Signature);
                    return Wire.Json(new { script.Id, script.ScriptKey, script.IsSigned });
                });
            });

            app.MapGet("/patients/{p:int}/scripts/{kind:regex(^(methadone|suboxone)$)}/{s:int}/cancel-info", (HttpContext context, int p, string kind, int s) =>
                WithScript(context, p, kind, s, (store, script) =>
                {
                    if (script.IsCancelled)
                    {
                        return Wire.Error(400, "The script is already cancelled");
                    }
                    return Wire.Json(store.CancelInfo(script));
                }));

            app.MapPost("/patients/{p:int}/scripts/{kind:regex(^(methadone|suboxone)$)}/{s:int}/cancel", async (HttpContext context, int p, string kind, int s) =>
            {
                var model = await Wire.Read<CancelScriptModel>(context.Request);
                return WithScript(context, p, kind, s, (store, script) =>
                {
                    if (!context.SignedIn().Permissions.CanCreatePatientOpioidScripts)
                    {
                        return Wire.Error(403, "You may not cancel opioid scripts");
                    }
                    if (model == null)
                    {
                        return Wire.Error(400, "No cancellation given");
                    }
                    if (script.IsCancelled || script.ActualEndDate < DateTime.Today)
                    {
                        return Wire.Error(400, "The script can no longer be cancelled");
                    }
                    var type = store.ScriptCancelTypes.FirstOrDefault(t => t.Id == model.CancelTypeId);
                    if (type == null)
                    {
                        return Wire.Error(400, "Choose a reason for the cancellation");
                    }
                    var info = store.CancelInfo(script);
                    if (model.CancelDate.Date < info.EarliestCancelDate || model.CancelDate.Date > info.LatestCancelDate)
                    {
                        return Wire.Error(400, "The cancel date must be between " + info.EarliestCancelDate.ToString("MMM dd, yyyy") + " and " + info.LatestCancelDate.ToString("MMM dd, yyyy"));
                    }
                    script.IsCancelled = true;
                    script.CancelDate = model.CancelDate.Date;
                    script.CancelTypeId = type.Id;
                    script.CancellationReason = type.Description + (string.IsNullOrWhiteSpace(model.CancelComments) ? "" : ": " + model.CancelComments.Trim());
                    script.CarryCancelType = info.CarryDoses.Count > 0 ? model.CarryCancelType : null;
                    script.InStockCancelType = info.InStockDoses.Count > 0 ? model.InStockCancelType : null;
                    return Wire.Json(store.ToOpioidModel(script));
                });
            });
        }

        static ScriptDrugType Kind(string kind) => Enum.Parse<ScriptDrugType>(kind, true);

        /// <summary>
        /// General scripts: list, prefill, detected medications, medication comments, create,
        /// medication description, cancel types and cancel.
        /// </summary>
        static void MapGeneral(WebApplication app)
        {
            // Current and recent (ended in the last 30 days) scripts, or with includeAll every one; newest first.
            app.MapGet("/patients/{p:int}/scripts/general", (HttpContext context, int p) =>
                PatientRoutes.WithPatient(context, p, patient =>
                {
                    if (!context.SignedIn().Permissions.CanViewPatientGeneralScripts)
                    {
                        return Wire.Error(403, "You may not view general scripts");
                    }
                    var store = WebApiServer.Store;
                    bool all = context.Request.Flag("includeAll");
                    return Wire.Json(store.Scripts
                        .Where(s => s.PatientId == p && s.Type == ScriptDrugType.General
                            && (all || (s.IsCancelled ? s.CancelDate ?? s.LatestEndDate : s.LatestEndDate) >= DateTime.Today.AddDays(-30)))
                        .OrderByDescending(s => s.CreatedDate).ThenByDescending(s => s.Id)
                        .Select(store.ToGeneralModel).ToArray());
                }));

            app.MapGet("/patients/{p:int}/scripts/general/prefill-info", (HttpContext context, int p) =>
                PatientRoutes.WithPatient(context, p, patient =>
                    Wire.Json(WebApiServer.Store.Prefill(new GeneralScriptPrefillModel(), context.SignedIn(), patient))));

            // The medications named in the posted text (a JSON string), with the patient's comment on each.
            app.MapPost("/patients/{p:int}/scripts/general/detected-meds", async (HttpContext context, int p) =>
            {
                string text = await Wire.Read<string>(context.Request) ?? "";
                return PatientRoutes.WithPatient(context, p, patient =>
                {
                    var store = WebApiServer.Store;
                    return Wire.Json(store.Medications
                        .Where(m => Regex.IsMatch(text, @"\b" + Regex.Escape(m.Name) + @"\b", RegexOptions.IgnoreCase))
                        .OrderBy(m => text.IndexOf(m.Name, StringComparison.OrdinalIgnoreCase))
                        .Select(m => new AutoDetectedMedicationModel
                        {
                            Id = m.Id,
                            Name = m.Name,
                            MedicationComment = store.MedicationComments.FirstOrDefault(c => c.PatientID == p && c.MedicationID == m.Id)?.Comments ?? "",
                        }).ToList());
                });
            });

            // The patient's comment on a medication, or null when there is none yet.
            app.MapGet("/patients/{p:int}/scripts/general/{m:int}/comment", (HttpContext context, int p, int m) =>
                PatientRoutes.WithPatient(context, p, patient =>
                    Wire.Json(WebApiServer.Store.MedicationComments.FirstOrDefault(c => c.PatientID == p && c.MedicationID == m))));

            app.MapPost("/patients/scripts/general/medication-comment", async (HttpContext context) =>
            {
                var model = await Wire.Read<MedicationCommentModel>(context.Request);
                if (model == null)
                {
                    return Wire.Error(400, "No comment given");
                }
                return PatientRoutes.WithPatient(context, model.PatientID, patient =>
                {
                    var store = WebApiServer.Store;
                    var medication = store.Medications.FirstOrDefault(x => x.Id == model.MedicationID);
                    if (medication == null)
                    {
                        return Wire.NotFound("Medication");
                    }
                    store.MedicationComments.RemoveAll(c => c.PatientID == model.PatientID && c.MedicationID == model.MedicationID);
                    if (!string.IsNullOrWhiteSpace(model.Comments))
                    {
                        store.MedicationComments.Add(new MedicationCommentModel
                        {
                            PatientID = model.PatientID, MedicationID = medication.Id, MedicationName = medication.Name, Comments = model.Comments.Trim(),
                        });
                    }
                    return Wire.Json(model);
                });
            });

            // A new script: medication-based with the confirmed detected medications, else comment-based.
            app.MapPost("/patients/{p:int}/scripts/general", async (HttpContext context, int p) =>
            {
                var model = await Wire.Read<GeneralScriptCreateModel>(context.Request);
                return PatientRoutes.WithPatient(context, p, patient =>
                {
                    var store = WebApiServer.Store;
                    var user = context.SignedIn();
                    string problem = store.CheckDraft(user, patient, model, ScriptDrugType.General)
                        ?? (string.IsNullOrWhiteSpace(model.Comments) ? "The script has no comments" : null)
                        ?? (model.DetectedMedications.Any(id => store.Medications.All(m => m.Id != id)) ? "Unknown medication" : null);
                    if (problem != null)
                    {
                        return Wire.Error(400, problem);
                    }
                    int line = store.NextMedicationLineId();
                    var script = new StoreScript
                    {
                        Id = store.NextScriptId(),
                        Type = ScriptDrugType.General,
                        PatientId = p,
                        ProviderId = model.ProviderId,
                        ClinicId = model.ClinicId,
                        PharmacyId = model.PharmacyId,
                        Comments = model.Comments.Trim(),
                        CreatedDate = DateTime.Now,
                        StartDate = DateTime.Today,
                        EndDate = DateTime.Today.AddDays(29),
                        Days = 30,
                        IsCommentBased = model.DetectedMedications.Count == 0,
                        Medications = model.DetectedMedications.Distinct().Select(id => store.Medications.First(m => m.Id == id)).Select(m => new StoreMedication
                        {
                            Id = line++,
                            MedicationId = m.Id,
                            Name = m.Name,
                            Directions = m.Directions,
                            Days = m.Days,
                            StartDate = DateTime.Today,
                            EndDate = DateTime.Today.AddDays(m.Days - 1),
                        }).ToList(),
                    };
                    store.AddScript(script, user, model.Signature);
                    return Wire.Json(new { script.Id, script.ScriptKey, script.IsSigned });
                });
            });

            // The script's medications as text, to start a new script from it.
            app.MapGet("/patients/{p:int}/scripts/general/{s:int}/med-description", (HttpContext context, int p, int s) =>
                WithScript(context, p, "general", s, (store, script) => Wire.Json(Store.MedicationString(script))));

            app.MapGet("/patients/scripts/general/cancel-types", () =>
                Wire.Json(WebApiServer.Store.GeneralCancelTypes.Select(t => new { CancelTypeId = t.Id, t.Description }).ToList()));

            // Cancels the listed medications; the script is cancelled when none is left (or it has none).
            app.MapPost("/patients/{p:int}/scripts/general/{s:int}/cancel", async (HttpContext context, int p, int s) =>
            {
                var model = await Wire.Read<GeneralScriptCancelModel>(context.Request);
                return WithScript(context, p, "general", s, (store, script) =>
                {
                    if (!context.SignedIn().Permissions.CanCancelGeneralScripts)
                    {
                        return Wire.Error(403, "You may not cancel general scripts");
                    }
                    if (model == null)
                    {
                        return Wire.Error(400, "No cancellation given");
                    }
                    if (script.IsCancelled)
                    {
                        return Wire.Error(400, "The script is already cancelled");
                    }
                    foreach (var cancel in model.MedicationCancellations)
                    {
                        var medication = script.Medications.FirstOrDefault(m => m.Id == cancel.Id);
                        if (medication == null)
                        {
                            return Wire.Error(400, "The script has no medication " + cancel.Id);
                        }
                        if (store.GeneralCancelTypes.All(t => t.Id != cancel.CancelTypeId))
                        {
                            return Wire.Error(400, "Unknown cancel type " + cancel.CancelTypeId);
                        }
                    }
                    if (script.Medications.Count > 0 && model.MedicationCancellations.Count == 0)
                    {
                        return Wire.Error(400, "Choose the medications to cancel");
                    }
                    foreach (var cancel in model.MedicationCancellations)
                    {
                        var medication = script.Medications.First(m => m.Id == cancel.Id);
                        medication.IsCancelled = true;
                        medication.CancelDate = cancel.CancelDate;
                        medication.CancelTypeId = cancel.CancelTypeId;
                    }
                    if (script.Medications.All(m => m.IsCancelled))
                    {
                        script.IsCancelled = true;
                        script.CancelDate = model.CancelDate ?? DateTime.Now;
                    }
                    return Wire.Json(store.ToGeneralModel(script));
                });
            });
        }
    }

    public partial class Store
    {
        /// <summary>
        /// Stores a new script: signed with the drawn signature, or auto-signed, when the user is its
        /// provider; otherwise it waits in the provider's unsigned list.
        /// </summary>
        public void AddScript(StoreScript script, StoreUser user, byte[] signature)
        {
            script.ScriptKey = KeyPrefix(script.Type) + (1000 + script.Id);
            if (script.ProviderId == user.Id && signature != null && signature.Length > 0)
            {
                script.IsSigned = true;
                script.Signature = signature;
            }
            else if (script.ProviderId == user.Id && user.CanAutoSign)
            {
                script.IsSigned = true;
                script.Signature = user.SignatureImage;
            }
            Scripts.Add(script);
        }

        /// <summary>
        /// What is wrong with the parts every new script has, or null.
        /// </summary>
        public string CheckDraft(StoreUser user, StorePatient patient, ScriptCreateModel model, ScriptDrugType type)
        {
            if (model == null)
            {
                return "No script given";
            }
            bool allowed = type == ScriptDrugType.General ? user.Permissions.CanCreatePatientGeneralScripts : user.Permissions.CanCreatePatientOpioidScripts;
            if (!allowed)
            {
                return "You may not write this kind of script";
            }
            if (model.PatientId != 0 && model.PatientId != patient.Id)
            {
                return "The script is for another patient";
            }
            if (Provider(model.ProviderId) == null)
            {
                return "Choose a provider";
            }
            if (Clinic(model.ClinicId) == null)
            {
                return "Choose a clinic";
            }
            int pharmacyId = model is OpioidScriptCreateModel opioid ? opioid.PharmacyId : ((GeneralScriptCreateModel)model).PharmacyId;
            if (Pharmacy(pharmacyId) == null)
            {
                return "Choose a pharmacy";
            }
            return null;
        }

        public string CheckOpioidDraft(StoreUser user, StorePatient patient, ScriptDrugType type, OpioidScriptCreateModel model)
        {
            string problem = CheckDraft(user, patient, model, type);
            if (problem != null)
            {
                return problem;
            }
            var intervals = type == ScriptDrugType.Methadone ? OpioidScriptDoseIntervals.Instance.Intervals : OpioidScriptDoseIntervals.Instance.SuboxoneIntervals;
            if (!intervals.Contains(model.DoseInterval))
            {
                return "Choose a dose interval";
            }
            var doses = OpioidDoses.InUse(model.DoseInterval, model.Dose1, model.Dose2, model.Dose3, model.Dose4);
            if (doses.Any(d => d <= 0))
            {
                return "Each dose must be more than 0 mg";
            }
            if (model.StartDate.Date < DateTime.Today)
            {
                return "The script cannot start in the past";
            }
            if (model.EndDate.Date < model.StartDate.Date)
            {
                return "The end date must not be before the start date";
            }
            return null;
        }

        public T Prefill<T>(T prefill, StoreUser user, StorePatient patient) where T : ScriptPrefillModel
        {
            prefill.Providers = Providers.Select(p => new ScriptProviderModel { Id = p.Id, FirstName = p.FirstName, LastName = p.LastName }).ToList();
            prefill.Clinics = ClinicsOf(user).Select(c => new ScriptClinicModel { Id = c.ClinicId, Name = c.ClinicName }).ToList();
            prefill.Pharmacies = Pharmacies.Where(p => p.Active).Select(p => new ScriptPharmacyModel { Id = p.Id, Name = p.Name, City = p.CityName }).ToList();
            prefill.ProviderId = Provider(user.Id) != null ? user.Id : patient.ProviderId;
            prefill.ClinicId = patient.ClinicId;
            prefill.PharmacyId = patient.PharmacyId;
            prefill.CanAutoSign = user.CanAutoSign;
            return prefill;
        }

        /// <summary>
        /// The new script continues the patient's last one of that kind (doses, monitor days, the
        /// day after it ends), or starts at the initial dose.
        /// </summary>
        public OpioidScriptPrefillModel OpioidPrefill(StoreUser user, StorePatient patient, ScriptDrugType type)
        {
            var last = Scripts.Where(s => s.PatientId == patient.Id && s.Type == type && s.IsSigned)
                .OrderByDescending(s => s.ActualEndDate).FirstOrDefault();
            bool methadone = type == ScriptDrugType.Methadone;
            OpioidScriptPrefillModel prefill = methadone ? new MethadoneScriptPrefillModel() : new SuboxoneScriptPrefillModel();
            Prefill(prefill, user, patient);
            var start = last == null || last.ActualEndDate < DateTime.Today ? DateTime.Today : last.ActualEndDate.AddDays(1);
            prefill.StartDate = start;
            prefill.EndDate = start.AddDays(13);
            prefill.MinimumStartDate = DateTime.Today;
            prefill.DrugTypes = methadone ? new List<string> { "Methadose", "Metadol-D", "Kadian" } : new List<string> { "Suboxone", "Buprenorphine/naloxone" };
            prefill.DrugType = last?.DrugType ?? prefill.DrugTypes[0];
            prefill.DoseIntervals = (methadone ? OpioidScriptDoseIntervals.Instance.Intervals : OpioidScriptDoseIntervals.Instance.SuboxoneIntervals).ToList();
            prefill.DoseInterval = last?.DoseInterval ?? OpioidScriptDoseIntervals.OD;
            bool reset = methadone && last != null && (DateTime.Today - last.ActualEndDate).Days > 3;
            prefill.DoseSetToInitialRecommendedDose = last == null || reset;
            prefill.Dose1 = last == null || reset ? (methadone ? 30 : 4) : last.Dose1;
            prefill.Dose2 = last == null || reset ? 0 : last.Dose2;
            prefill.Dose3 = last == null || reset ? 0 : last.Dose3;
            prefill.Dose4 = last == null || reset ? 0 : last.Dose4;
            prefill.DispenseInstructions = last == null || reset ? null : last.DispenseInstructions;
            prefill.ScriptBreakDefault = ScriptBreak.NotSet;
            prefill.IsMultiPharmacy = false;
            var days = last?.MonitorDays;
            prefill.SinglePharmacyInfo = new SinglePharmacyPrefillInfo
            {
                IsSundayMonitored = days?.IsSundayMonitored ?? false,
                IsMondayMonitored = days?.IsMondayMonitored ?? false,
                IsTuesdayMonitored = days?.IsTuesdayMonitored ?? false,
                IsWednesdayMonitored = days?.IsWednesdayMonitored ?? false,
                IsThursdayMonitored = days?.IsThursdayMonitored ?? false,
                IsFridayMonitored = days?.IsFridayMonitored ?? false,
                IsSaturdayMonitored = days?.IsSaturdayMonitored ?? false,
                IsMissingMonitorDaysInformation = days == null,
            };
            prefill.MultiPharmacyInfo = new MultiPharmacyPrefillInfo();
            prefill.BlackoutDates = BlackoutDates;
            if (prefill is MethadoneScriptPrefillModel methadonePrefill)
            {
                methadonePrefill.DoseResetDueToInactivity = reset;
            }
            return prefill;
        }

        /// <summary>
        /// A gap after the patient's last script of the kind, no monitored day, a week between
        /// monitored days, and (methadone) a change of the total daily dose.
        /// </summary>
        public OpioidScriptWarningInfo OpioidWarnings(StorePatient patient, ScriptDrugType type, OpioidScriptCreateModel model)
        {
            var last = Scripts.Where(s => s.PatientId == patient.Id && s.Type == type && s.StartDate < model.StartDate.Date)
                .OrderByDescending(s => s.ActualEndDate).FirstOrDefault();
            int monitored = MonitoredCount(model.MonitorDays);
            OpioidScriptWarningInfo info = type == ScriptDrugType.Methadone ? new MethadoneScriptWarningInfo() : new SuboxoneScriptWarningInfo();
            info.WarnAboutGap = last != null && last.ActualEndDate >= DateTime.Today.AddDays(-3) && (model.StartDate.Date - last.ActualEndDate).Days > 1;
            info.WarnAboutNoMonitorDays = monitored == 0;
            info.WarnAboutWeekBetweenDoseDays = monitored == 1;
            if (info is MethadoneScriptWarningInfo methadone && last != null)
            {
                methadone.OldTotalDose = OpioidDoses.Total(last.DoseInterval, last.Dose1, last.Dose2, last.Dose3, last.Dose4);
                methadone.NewTotalDose = OpioidDoses.Total(model.DoseInterval, model.Dose1, model.Dose2, model.Dose3, model.Dose4);
                methadone.WarnAboutDoseChange = methadone.OldTotalDose != methadone.NewTotalDose;
            }
            return info;
        }

        /// <summary>
        /// From today (or the start) to the end: the take-home (carry) doses are the days that are
        /// not monitored, the in-stock doses those the pharmacy still holds (monitored days).
        /// </summary>
        public CancelOpioidScriptPrefillModel CancelInfo(StoreScript script)
        {
            CancelOpioidScriptPrefillModel info = script.Type == ScriptDrugType.Methadone ? new CancelMethadoneScriptPrefillModel() : new CancelSuboxoneScriptPrefillModel();
            var earliest = script.StartDate > DateTime.Today ? script.StartDate : DateTime.Today;
            var explicitDays = ExplicitMonitorDays(script).Select(d => d.Date).ToHashSet();
            bool Monitored(DateTime day) => explicitDays.Count > 0 ? explicitDays.Contains(day) : IsMonitored(script.MonitorDays, day.DayOfWeek);
            var days = Enumerable.Range(0, Math.Max(0, (script.EndDate - earliest).Days + 1)).Select(i => earliest.AddDays(i)).ToList();
            var doseTypes = new List<DoseCancelType>
            {
                new DoseCancelType { Type = DoseCancelTypeEnum.Cancel, Description = "Cancel" },
                new DoseCancelType { Type = DoseCancelTypeEnum.CancelAndReturn, Description = "Cancel and return to pharmacy" },
                new DoseCancelType { Type = DoseCancelTypeEnum.CancelAndDestroy, Description = "Cancel and destroy" },
            };
            info.OriginalStartDate = script.StartDate;
            info.OriginalEndDate = script.EndDate;
            info.CancelTypes = ScriptCancelTypes;
            info.CancelDate = earliest;
            info.EarliestCancelDate = earliest;
            info.LatestCancelDate = script.EndDate;
            info.CarryDoses = days.Where(d => !Monitored(d)).Select(d => new CarryDoseModel { DoseDate = d }).ToList();
            info.InStockDoses = days.Where(Monitored).Select(d => new InStockDoseModel { DoseDate = d }).ToList();
            info.DoseCancelTypes = doseTypes;
            info.ShouldPromptToPrint = script.IsSigned && script.PrintCount > 0;
            info.TotalCarryDoses = info.CarryDoses.Count;
            info.CarryCancelType = doseTypes[1];
            info.InStockCancelType = doseTypes[0];
            return info;
        }
    }
}
