// Stands in for the clinic's web API, which cannot be had here: one patient, the profile dashboard
// composed from the store, the photo, notes (list, read as HTML or bytes, write) and quick texts.
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SelleLio.Infrastructure.Enums;
using SelleLio.Models;

namespace WebApi
{
    public static partial class PatientRoutes
    {
        static partial void MapPatient(WebApplication app)
        {
            app.MapGet("/patients/{p:int}", (HttpContext context, int p) =>
                WithPatient(context, p, patient => Wire.Json(patient.ToModel())));

            app.MapGet("/patients/{p:int}/dashboard", (HttpContext context, int p) =>
                WithPatient(context, p, patient => Wire.Json(WebApiServer.Store.Dashboard(patient))));

            // The photo's bytes, or an empty reply for a patient without one.
            app.MapGet("/patients/{p:int}/photo", (HttpContext context, int p) =>
                WithPatient(context, p, patient => Results.Bytes(patient.Photo ?? Array.Empty<byte>(), "image/jpeg")));

            app.MapGet("/patients/{p:int}/missed-doses-last-week", (HttpContext context, int p) =>
                WithPatient(context, p, patient => Wire.Json(patient.MissedDoseDaysAgo.Where(d => d >= 1 && d <= 7).OrderBy(d => d)
                    .Select(d => new MissedOpioidDoseModel { DoseDate = DateTime.Today.AddDays(-d) }).ToList())));

            app.MapPost("/patients/{p:int}/activate-deactivate", (HttpContext context, int p) =>
                WithPatient(context, p, patient =>
                {
                    if (!context.SignedIn().Permissions.CanEditPatientDemographics)
                    {
                        return Wire.Error(403, "You may not change this patient");
                    }
                    patient.IsActive = context.Request.Flag("active", patient.IsActive);
                    return Results.Ok();
                }));

            // Recent notes (the last 60 days) or, with includeAll, every note; newest first.
            app.MapGet("/patients/{p:int}/notes", (HttpContext context, int p) =>
                WithPatient(context, p, patient =>
                {
                    if (!context.SignedIn().Permissions.CanViewPatientNotes)
                    {
                        return Wire.Error(403, "You may not view notes");
                    }
                    var store = WebApiServer.Store;
                    bool all = context.Request.Flag("includeAll");
                    return Wire.Json(store.Notes
                        .Where(n => n.PatientId == p && (all || n.Date >= DateTime.Today.AddDays(-60)))
                        .OrderByDescending(n => n.Date)
                        .Select(n => store.ToModel(n)).ToArray());
                }));

            // A note or survey as an HTML page, or (Accept: application/octet-stream) a document's bytes.
            app.MapGet("/patients/{p:int}/notes/{key}", (HttpContext context, int p, string key) =>
                WithPatient(context, p, patient =>
                {
                    if (!context.SignedIn().Permissions.CanViewPatientNotes)
                    {
                        return Wire.Error(403, "You may not view notes");
                    }
                    var note = WebApiServer.Store.Notes.FirstOrDefault(n => n.PatientId == p && string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase));
                    if (note == null)
                    {
                        return Wire.NotFound("Note");
                    }
                    bool wantsBytes = context.Request.Headers.Accept.ToString().Contains("application/octet-stream");
                    if (note.Type == DrataLorObjectName.Document)
                    {
                        return wantsBytes ? Results.Bytes(note.Content ?? Array.Empty<byte>(), "application/octet-stream", note.Name)
                            : Wire.Error(406, "This note is a document: ask for its bytes");
                    }
                    string html = WebApiServer.Store.NoteHtml(note);
                    return wantsBytes ? Results.Bytes(Encoding.UTF8.GetBytes(html), "application/octet-stream") : Results.Content(html, "text/html");
                }));

            // A new text note (the body is the plain text), written by the signed-in user.
            app.MapPost("/patients/{p:int}/notes", async (HttpContext context, int p) =>
            {
                string text = (await Wire.ReadText(context.Request)).Trim();
                return WithPatient(context, p, patient =>
                {
                    var user = context.SignedIn();
                    if (!user.Permissions.CanCreatePatientNotes)
                    {
                        return Wire.Error(403, "You may not write notes");
                    }
                    if (!patient.IsActive)
                    {
                        return Wire.Error(400, "The patient is not active");
                    }
                    if (text.Length == 0)
                    {
                        return Wire.Error(400, "The note is empty");
                    }
                    var store = WebApiServer.Store;
                    var note = new StoreNote
                    {
                        Key = "NT" + (store.Notes.Select(n => n.Number).DefaultIfEmpty(0).Max() + 1),
                        PatientId = p,
                        Type = DrataLorObjectName.Note,
                        Title = "Progress note",
                        AuthorId = user.Id,
                        Date = DateTime.Now,
                        Text = text,
                    };
                    store.Notes.Add(note);
                    return Wire.Json(store.ToModel(note));
                });
            });

            // The quick texts, with [Patient] filled in with this patient's first name.
            app.MapGet("/patients/{p:int}/quick-keys", (HttpContext context, int p) =>
                WithPatient(context, p, patient => Wire.Json(WebApiServer.Store.QuickTexts
                    .Select(q => new QuickTextModel { Key = q.Key, PlainText = (q.PlainText ?? "").Replace("[Patient]", patient.FirstName) })
                    .ToList())));
        }

        /// <summary>
        /// Runs <paramref name="reply"/> under the store's lock for a patient the user may see, or
        /// answers 404.
        /// </summary>
        internal static IResult WithPatient(HttpContext context, int patientId, Func<StorePatient, IResult> reply)
        {
            var store = WebApiServer.Store;
            lock (store.Sync)
            {
                var patient = store.PatientOf(context.SignedIn(), patientId);
                return patient == null ? Wire.NotFound("Patient") : reply(patient);
            }
        }
    }

    public partial class Store
    {
        public List<PharmacyModel> Pharmacies { get; set; } = new List<PharmacyModel>();
        public List<StoreNote> Notes { get; set; } = new List<StoreNote>();
        public List<QuickTextModel> QuickTexts { get; set; } = new List<QuickTextModel>();
        public List<ReferringPhysicianDashboardModel> ReferringPhysicians { get; set; } = new List<ReferringPhysicianDashboardModel>();

        /// <summary>
        /// The six primary and four secondary patient tags (names, and the options of the secondary ones).
        /// </summary>
        public List<PatientPrimaryTagModel> PrimaryTags { get; set; } = new List<PatientPrimaryTagModel>();
        public List<SeedSecondaryTag> SecondaryTags { get; set; } = new List<SeedSecondaryTag>();

        void PrepareNotes()
        {
            foreach (var note in Notes)
            {
                note.Date = DateTime.Today.AddDays(note.DaysFromToday).AddHours(9 + note.Number % 8).AddMinutes(note.Number * 7 % 60);
            }
            foreach (var patient in Patients)
            {
                patient.LastSampleDate = patient.LastSampleDaysAgo.HasValue ? DateTime.Today.AddDays(-patient.LastSampleDaysAgo.Value) : null;
            }
        }

        public PharmacyModel Pharmacy(int id) => Pharmacies.FirstOrDefault(p => p.Id == id);

        public NoteModel ToModel(StoreNote note) => new NoteModel
        {
            Key = note.Key,
            Type = note.Type,
            Name = note.Name,
            Overview = note.Type == DrataLorObjectName.Document ? note.Name : note.Title,
            Details = note.Date.ToString("ddd MMM dd, yyyy h:mm tt") + " by " + StaffName(note.AuthorId),
        };

        public string NoteHtml(StoreNote note)
        {
            string title = WebUtility.HtmlEncode(note.Title);
            string body = note.Html ?? "<p>" + WebUtility.HtmlEncode(note.Text ?? "").Replace("\n", "<br>") + "</p>";
            return "<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h2>" + title + "</h2>" +
                "<p><i>" + note.Date.ToString("ddd MMM dd, yyyy h:mm tt") + ", " + WebUtility.HtmlEncode(StaffName(note.AuthorId)) + "</i></p>" +
                body + "</body></html>";
        }

        /// <summary>
        /// The profile dashboard of a patient, composed from the patient, the pharmacy, the clinic,
        /// the appointments and the scripts in the store.
        /// </summary>
        public PatientDashboardModel Dashboard(StorePatient patient)
        {
            var pharmacy = Pharmacy(patient.PharmacyId);
            var clinic = Clinic(patient.ClinicId);
            var appointments = Appointments.Where(a => a.PatientId == patient.Id && a.Status != AppointmentStatus.Cancelled).ToList();
            var last = appointments.Where(a => a.ScheduledDateTime < DateTime.Now).OrderByDescending(a => a.ScheduledDateTime).FirstOrDefault();
            var next = appointments.Where(a => a.ScheduledDateTime >= DateTime.Now).OrderBy(a => a.ScheduledDateTime).FirstOrDefault();
            int week = patient.MissedDoseDaysAgo.Count(d => d >= 1 && d <= 7);
            return new PatientDashboardModel
            {
                PatientId = patient.Id,
                RecordNumber = patient.RecordId,
                IsAlertMessageActive = !string.IsNullOrEmpty(patient.AlertMessage),
                AlertMessage = patient.AlertMessage,
                HasMissed3Doses = week >= 3,
                Classification = patient.Classification.ToString(),
                Demographics = new PatientDemographicsDashboardModel
                {
                    FirstName = patient.FirstName,
                    LastName = patient.LastName,
                    Gender = patient.Gender,
                    BirthDate = patient.BirthDate,
                    AddressLine1 = patient.Address,
                    City = patient.City,
                    Province = patient.Province,
                    PostalCode = patient.PostalCode,
                    EmailAddress = patient.Email,
                    HomePhone = patient.HomePhone ?? "",
                    MobileOtherPhone = patient.PhoneMobile ?? "",
                    EmergencyContact = patient.EmergencyContact,
                    PatientType = patient.Classification,
                    IsConsentToBeContacted = patient.IsConsentToBeContacted,
                },
                Tags = Tags(patient),
                SampleSchedule = new SampleScheduleDashboardModel
                {
                    SampleScheduleType = SampleScheduleTypeUtils.ConvertSampleScheduleInfoToScheduleType(patient.UrineDays, null, null, 0),
                    UrineDays = patient.UrineDays ?? "",
                    IsSundayScheduled = (patient.UrineDays ?? "").Contains('1'),
                    IsMondayScheduled = (patient.UrineDays ?? "").Contains('2'),
                    IsTuesdayScheduled = (patient.UrineDays ?? "").Contains('3'),
                    IsWednesdayScheduled = (patient.UrineDays ?? "").Contains('4'),
                    IsThursdayScheduled = (patient.UrineDays ?? "").Contains('5'),
                    IsFridayScheduled = (patient.UrineDays ?? "").Contains('6'),
                    IsSaturdayScheduled = (patient.UrineDays ?? "").Contains('7'),
                    SampleScheduleDescription = patient.SampleScheduleDescription,
                    SampleScheduleColour = patient.SampleScheduleColour,
                    SamplePeriodWeeks = Math.Max(1, patient.SamplePeriodWeeks),
                    SampleFixedStartDate = DateTime.Today.AddDays(-7 * Math.Max(1, patient.SamplePeriodWeeks)),
                    LastSampleDate = patient.LastSampleDate,
                    ClearSamples = Samples(patient, clear: true),
                    PositiveSamples = Samples(patient, clear: false),
                },
                Pharmacy = pharmacy == null ? null : new PharmacyDashboardModel { Id = pharmacy.Id, Name = pharmacy.Name, Phone = pharmacy.Phone },
                Clinic = clinic == null ? null : new ClinicDashboardModel { Id = clinic.ClinicId, Name = clinic.ClinicName },
                ReferredBy = ReferringPhysicians.FirstOrDefault(r => r.Id == patient.ReferredById),
                CurrentOpioidScript = CurrentOpioidScript(patient.Id),
                CannabisKeyInfo = new CannabisKeyInfoDashboardModel
                {
                    LastAppointment = ToDashboard(last),
                    NextAppointment = ToDashboard(next),
                    CurrentScripts = CurrentCannabinoidScripts(patient.Id),
                },
                PainKeyInfo = new PainKeyInfoDashboardModel
                {
                    LastAppointment = ToDashboard(last),
                    NextAppointment = ToDashboard(next),
                    CurrentScripts = CurrentMedications(patient.Id),
                },
            };
        }

        PatientTagsModel Tags(StorePatient patient)
        {
            PatientPrimaryTagModel Primary(int i)
            {
                var tag = PrimaryTags.ElementAtOrDefault(i) ?? new PatientPrimaryTagModel { Name = "Tag " + (i + 1), Type = PrimaryTagType.Bool };
                bool on = patient.PrimaryTagsOn.Contains(tag.Name);
                return new PatientPrimaryTagModel
                {
                    Name = tag.Name, Type = tag.Type, Active = true, On = on,
                    OtherValue = on && tag.Type == PrimaryTagType.Date ? DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") : null,
                };
            }
            PatientSecondaryTagModel Secondary(int i)
            {
                var tag = SecondaryTags.ElementAtOrDefault(i) ?? new SeedSecondaryTag { Name = "Tag " + (i + 7) };
                patient.SecondaryTagValues.TryGetValue(tag.Name, out string value);
                int option = tag.Options.IndexOf(value);
                return new PatientSecondaryTagModel
                {
                    Name = tag.Name, Active = true,
                    Value = option < 0 ? null : new PatientSecondaryTagOption { Id = option + 1, Name = value },
                };
            }
            return new PatientTagsModel
            {
                PrimaryTag1 = Primary(0), PrimaryTag2 = Primary(1), PrimaryTag3 = Primary(2),
                PrimaryTag4 = Primary(3), PrimaryTag5 = Primary(4), PrimaryTag6 = Primary(5),
                SecondaryTag1 = Secondary(0), SecondaryTag2 = Secondary(1), SecondaryTag3 = Secondary(2), SecondaryTag4 = Secondary(3),
            };
        }

        static List<SampleDashboardModel> Samples(StorePatient patient, bool clear) => patient.Samples
            .Select((s, i) => new SampleDashboardModel
            {
                Id = patient.Id * 100 + i + 1,
                SubmitDate = DateTime.Today.AddDays(s.DaysFromToday),
                Tests = s.Positive.Select(code => new SampleTestDashboardModel { Code = code, Status = SampleTestStatus.Abnormal }).ToList(),
            })
            .Where(s => (s.Status == SampleTestStatus.Clear) == clear)
            .OrderByDescending(s => s.SubmitDate).ToList();

        static AppointmentDashboardModel ToDashboard(AppointmentModel appointment) => appointment == null ? null : new AppointmentDashboardModel
        {
            ScheduleDate = appointment.ScheduledDateTime,
            StatusId = appointment.StatusId,
            ArrivalTime = appointment.CheckInTime,
            CheckOutTime = appointment.CheckOutTime,
            ProviderName = appointment.ProviderName,
            AppointmentReason = appointment.AppointmentReason,
        };
    }

    /// <summary>
    /// A note, survey or document of a patient. Key: two letters and a number (NT, SV, DC).
    /// </summary>
    public class StoreNote
    {
        public string Key { get; set; }
        public int PatientId { get; set; }
        public DrataLorObjectName Type { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// A document's file name, extension included.
        /// </summary>
        public string Name { get; set; }
        public int AuthorId { get; set; }
        public int DaysFromToday { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
        public string Html { get; set; }

        /// <summary>
        /// A document's bytes (base64 in the seed).
        /// </summary>
        public byte[] Content { get; set; }

        [JsonIgnore]
        public int Number => int.TryParse(Key?.Substring(2), out int n) ? n : 0;
    }

    public class SeedSecondaryTag
    {
        public string Name { get; set; }
        public List<string> Options { get; set; } = new List<string>();
    }

    public class SeedSample
    {
        public int DaysFromToday { get; set; }

        /// <summary>
        /// The codes of the tests that came back abnormal (none: a clear sample).
        /// </summary>
        public List<string> Positive { get; set; } = new List<string>();
    }
}
