// Stands in for the clinic's web API, which cannot be had here: the day sheet, the new-appointment
// form's choices and warnings, creating appointments, check-in and check-out.
using Newtonsoft.Json;
using SelleLio.Models;

namespace WebApi
{
    public static class AppointmentRoutes
    {
        public static void Map(WebApplication app)
        {
            // All appointments of that day in the user's clinics (the app filters them further).
            app.MapGet("/daysheet/{date}/appointments", (HttpContext context, string date) =>
            {
                var user = context.SignedIn();
                if (!user.Permissions.CanViewPatientAppointments)
                {
                    return Wire.Error(403, "You may not view appointments");
                }
                if (!DateTime.TryParseExact(date, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime day))
                {
                    return Wire.Error(400, "The date must be yyyy-MM-dd");
                }
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    var clinicIds = store.ClinicsOf(user).Select(c => c.ClinicId).ToHashSet();
                    return Wire.Json(store.Appointments
                        .Where(a => a.ScheduledDateTime.Date == day && clinicIds.Contains(a.ClinicId))
                        .OrderBy(a => a.ScheduledDateTime).ThenBy(a => a.Id)
                        .ToArray());
                }
            });

            app.MapGet("/patients/{p:int}/appointments/prefill-info", (HttpContext context, int p) =>
            {
                var store = WebApiServer.Store;
                var patient = store.PatientOf(context.SignedIn(), p);
                if (patient == null)
                {
                    return Wire.NotFound("Patient");
                }
                var book = store.AppointmentBook;
                var providers = book.Staff.Select(s => store.AppointmentProvider(s)).ToList();
                var provider = providers.FirstOrDefault(s => s.Id == patient.ProviderId) ?? providers.First();
                // The next quarter hour from now.
                var now = DateTime.Now;
                var start = now.Date.AddMinutes(Math.Ceiling(now.TimeOfDay.TotalMinutes / 15) * 15);
                return Wire.Json(new AppointmentPrefillModel
                {
                    Roles = book.Roles,
                    Providers = providers,
                    ProviderId = provider.Id,
                    PatientId = patient.Id,
                    ScheduleDate = start,
                    AppointmentTypesExtended = book.Types,
                    AppointmentReasons = book.Reasons,
                    AppointmentReasonId = book.Reasons.First().AppSpecificInfoId,
                    AppointmentResources = book.Resources,
                    AppointmentResourceId = book.Resources.First().AppSpecificInfoId,
                });
            });

            // The warnings for a draft appointment: working hours, a past date, another appointment
            // of the patient that day, and an overlapping appointment of the provider.
            app.MapPost("/patients/{p:int}/appointments/warning-info", async (HttpContext context, int p) =>
            {
                var model = await Wire.Read<AppointmentCreateModel>(context.Request);
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    string problem = store.CheckDraft(context.SignedIn(), p, model);
                    return problem != null ? Wire.Error(400, problem) : Wire.Json(store.Warnings(p, model));
                }
            });

            app.MapPost("/patients/{p:int}/appointments", async (HttpContext context, int p) =>
            {
                var user = context.SignedIn();
                if (!user.Permissions.CanAddPatientAppointments)
                {
                    return Wire.Error(403, "You may not book appointments");
                }
                var model = await Wire.Read<AppointmentCreateModel>(context.Request);
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    string problem = store.CheckDraft(user, p, model);
                    if (problem != null)
                    {
                        return Wire.Error(400, problem);
                    }
                    if (store.Warnings(p, model).WarnAboutWorkingHours == AppointmentTimeWorkingHourCheckResult.NonWorkingHoursExplicitlySetForUser)
                    {
                        return Wire.Error(400, "The selected time is set as non-working time");
                    }
                    var book = store.AppointmentBook;
                    var patient = store.Patient(p);
                    var appointment = new AppointmentModel
                    {
                        Id = store.Appointments.Select(a => a.Id).DefaultIfEmpty(0).Max() + 1,
                        PatientId = p,
                        PatientName = patient.FullName,
                        ProviderId = model.ProviderId,
                        ProviderName = store.StaffName(model.ProviderId),
                        ClinicId = model.ClinicId,
                        ClinicName = store.Clinic(model.ClinicId).ClinicName,
                        ScheduledDateTime = model.ScheduleDate,
                        Duration = model.Duration,
                        Comments = model.Comments,
                        AppointmentReason = book.Reasons.FirstOrDefault(r => r.AppSpecificInfoId == model.AppointmentReasonId)?.Description,
                        AppointmentTypeExtended = book.Types.FirstOrDefault(t => t.AppointmentTypeExtendedId == model.AppointmentTypeExtendedId),
                    };
                    Store.SetStatus(appointment, AppointmentStatus.Scheduled);
                    store.Appointments.Add(appointment);
                    return Wire.Json(appointment);
                }
            });

            app.MapPost("/patients/{p:int}/appointments/{id:int}/check-in", (HttpContext context, int p, int id) =>
            {
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    var appointment = store.AppointmentOf(context.SignedIn(), id);
                    if (appointment == null || appointment.PatientId != p)
                    {
                        return Wire.NotFound("Appointment");
                    }
                    if (appointment.Status != AppointmentStatus.Scheduled)
                    {
                        return Wire.Error(400, "Only a scheduled appointment can be checked in");
                    }
                    Store.SetStatus(appointment, AppointmentStatus.Waiting);
                    appointment.CheckInTime = DateTime.Now;
                    return Wire.Json(appointment);
                }
            });

            app.MapPost("/patients/appointments/{id:int}/check-out", (HttpContext context, int id) =>
            {
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    var appointment = store.AppointmentOf(context.SignedIn(), id);
                    if (appointment == null)
                    {
                        return Wire.NotFound("Appointment");
                    }
                    if (!appointment.CanCheckOut)
                    {
                        return Wire.Error(400, "Only an appointment in progress or missed can be checked out");
                    }
                    Store.SetStatus(appointment, AppointmentStatus.CheckedOut);
                    appointment.CheckOutTime = DateTime.Now;
                    return Wire.Json(appointment);
                }
            });
        }
    }

    public partial class Store
    {
        [JsonIgnore]
        public List<AppointmentModel> Appointments { get; set; } = new List<AppointmentModel>();

        /// <summary>
        /// Appointments as the seed gives them (days from today and a time).
        /// </summary>
        [JsonProperty("Appointments")]
        List<SeedAppointment> SeedAppointments { get; set; } = new List<SeedAppointment>();

        public AppointmentBook AppointmentBook { get; set; } = new AppointmentBook();

        void PrepareAppointments()
        {
            foreach (var seed in SeedAppointments)
            {
                var patient = Patient(seed.PatientId);
                var appointment = new AppointmentModel
                {
                    Id = seed.AppointmentId,
                    PatientId = seed.PatientId,
                    PatientName = patient?.FullName,
                    ProviderId = seed.ProviderId,
                    ProviderName = StaffName(seed.ProviderId),
                    ClinicId = seed.ClinicId,
                    ClinicName = Clinic(seed.ClinicId)?.ClinicName,
                    ScheduledDateTime = DateTime.Today.AddDays(seed.DaysFromToday) + seed.Time,
                    Duration = seed.Duration,
                    Comments = seed.Comments,
                    AppointmentReason = AppointmentBook.Reasons.FirstOrDefault(r => r.AppSpecificInfoId == seed.ReasonId)?.Description,
                    AppointmentTypeExtended = AppointmentBook.Types.FirstOrDefault(t => t.AppointmentTypeExtendedId == seed.TypeId),
                    IsCancelled = seed.Status == AppointmentStatus.Cancelled,
                    CancelReasonString = seed.Status == AppointmentStatus.Cancelled ? "Patient request" : null,
                };
                SetStatus(appointment, seed.Status);
                if (seed.Status >= AppointmentStatus.Waiting && seed.Status <= AppointmentStatus.CheckedOut)
                {
                    appointment.CheckInTime = appointment.ScheduledDateTime.AddMinutes(-5);
                }
                if (seed.Status == AppointmentStatus.CheckedOut)
                {
                    appointment.CheckOutTime = appointment.ScheduledDateTime.AddMinutes(appointment.Duration);
                }
                Appointments.Add(appointment);
            }
        }

        public static void SetStatus(AppointmentModel appointment, AppointmentStatus status)
        {
            appointment.StatusId = (int)status;
            appointment.StatusString = status switch
            {
                AppointmentStatus.WithStaff => "With staff",
                AppointmentStatus.WithProvider => "With provider",
                AppointmentStatus.CheckedOut => "Checked out",
                _ => status.ToString(),
            };
        }

        public string StaffName(int userId)
        {
            var user = UserById(userId);
            var provider = Provider(userId);
            return provider != null ? provider.FullName : user != null ? user.FirstName + " " + user.LastName : null;
        }

        public AppointmentProviderModel AppointmentProvider(StaffMember staff)
        {
            var user = UserById(staff.UserId);
            return new AppointmentProviderModel
            {
                Id = staff.UserId,
                FirstName = user?.FirstName,
                LastName = user?.LastName,
                RoleId = staff.RoleId,
                DefaultDuration = staff.DefaultDuration,
                DefaultAppointmentTypeId = staff.DefaultAppointmentTypeId,
                UserClinics = staff.ClinicIds.Select((c, i) => new AppointmentClinicModel { ClinicId = c, ClinicName = Clinic(c)?.ClinicName, IsPrimary = i == 0 }).ToList(),
            };
        }

        /// <summary>
        /// The patient, if the user works in the patient's clinic.
        /// </summary>
        public StorePatient PatientOf(StoreUser user, int patientId) => PatientsOf(user).FirstOrDefault(p => p.Id == patientId);

        public AppointmentModel AppointmentOf(StoreUser user, int id)
        {
            var appointment = Appointments.FirstOrDefault(a => a.Id == id);
            return appointment != null && PatientOf(user, appointment.PatientId) != null ? appointment : null;
        }

        /// <summary>
        /// What is wrong with a draft appointment, or null.
        /// </summary>
        public string CheckDraft(StoreUser user, int patientId, AppointmentCreateModel model)
        {
            if (model == null)
            {
                return "No appointment given";
            }
            if (PatientOf(user, patientId) == null || model.PatientId != 0 && model.PatientId != patientId)
            {
                return "Patient not found";
            }
            var staff = AppointmentBook.Staff.FirstOrDefault(s => s.UserId == model.ProviderId);
            if (staff == null)
            {
                return "Unknown provider";
            }
            if (!staff.ClinicIds.Contains(model.ClinicId))
            {
                return "The provider does not work in that clinic";
            }
            if (model.Duration <= 0)
            {
                return "The duration must be more than 0 minutes";
            }
            if (model.ScheduleDate == default)
            {
                return "No date given";
            }
            return null;
        }

        public AppointmentWarningInfo Warnings(int patientId, AppointmentCreateModel model)
        {
            var start = model.ScheduleDate;
            var end = start.AddMinutes(model.Duration);
            var others = Appointments.Where(a => !a.IsCancelled && a.Status != AppointmentStatus.Cancelled && a.Id != model.Id).ToList();
            return new AppointmentWarningInfo
            {
                WarnAboutPastDate = start < DateTime.Now,
                WarnAboutMultipleAppointments = others.Any(a => a.PatientId == patientId && a.ScheduledDateTime.Date == start.Date),
                WarnAboutDoubleBook = others.Any(a => a.ProviderId == model.ProviderId
                    && a.ScheduledDateTime < end && start < a.ScheduledDateTime.AddMinutes(Math.Max(a.Duration, 1))),
                WarnAboutWorkingHours = WorkingHours(model.ProviderId, model.ClinicId, start, end),
            };
        }

        /// <summary>
        /// The provider's own hours first (an explicit non-working block wins), then the clinic's.
        /// </summary>
        AppointmentTimeWorkingHourCheckResult WorkingHours(int providerId, int clinicId, DateTime start, DateTime end)
        {
            bool Covers(HoursBlock block) => block.Days.Contains(start.DayOfWeek) && start.Date == end.AddTicks(-1).Date
                && block.From <= start.TimeOfDay && end.TimeOfDay <= block.To;
            bool Touches(HoursBlock block) => block.Days.Contains(start.DayOfWeek)
                && block.From < end.TimeOfDay && start.TimeOfDay < block.To;

            var book = AppointmentBook;
            if (book.NonWorkingHours.Any(b => b.UserId == providerId && (b.ClinicId == 0 || b.ClinicId == clinicId) && Touches(b)))
            {
                return AppointmentTimeWorkingHourCheckResult.NonWorkingHoursExplicitlySetForUser;
            }
            if (book.WorkingHours.Any(b => b.UserId == providerId && b.ClinicId == clinicId && Covers(b)))
            {
                return AppointmentTimeWorkingHourCheckResult.WorkingHoursForUser;
            }
            var clinic = Clinic(clinicId);
            if (clinic != null && Covers(new HoursBlock { Days = clinic.OpenDays, From = clinic.OpenFrom, To = clinic.OpenTo }))
            {
                return AppointmentTimeWorkingHourCheckResult.WorkingHoursForClinic;
            }
            return AppointmentTimeWorkingHourCheckResult.NonWorkingHours;
        }
    }

    /// <summary>
    /// The appointment book's fixed lists and the staff's hours.
    /// </summary>
    public class AppointmentBook
    {
        public List<AppointmentRoleModel> Roles { get; set; } = new List<AppointmentRoleModel>();
        public List<AppointmentTypeExtendedModel> Types { get; set; } = new List<AppointmentTypeExtendedModel>();
        public List<AppointmentAppSpecificInfoModel> Reasons { get; set; } = new List<AppointmentAppSpecificInfoModel>();
        public List<AppointmentAppSpecificInfoModel> Resources { get; set; } = new List<AppointmentAppSpecificInfoModel>();
        public List<StaffMember> Staff { get; set; } = new List<StaffMember>();
        public List<HoursBlock> WorkingHours { get; set; } = new List<HoursBlock>();

        /// <summary>
        /// Time explicitly set as non-working for a user (ClinicId 0: in every clinic).
        /// </summary>
        public List<HoursBlock> NonWorkingHours { get; set; } = new List<HoursBlock>();
    }

    /// <summary>
    /// Someone appointments are booked with.
    /// </summary>
    public class StaffMember
    {
        public int UserId { get; set; }
        public int RoleId { get; set; }
        public List<int> ClinicIds { get; set; } = new List<int>();
        public int DefaultDuration { get; set; }
        public int DefaultAppointmentTypeId { get; set; }
    }

    public class HoursBlock
    {
        public int UserId { get; set; }
        public int ClinicId { get; set; }
        public List<DayOfWeek> Days { get; set; } = new List<DayOfWeek>();
        public TimeSpan From { get; set; }
        public TimeSpan To { get; set; }
    }

    class SeedAppointment
    {
        public int AppointmentId { get; set; }
        public int PatientId { get; set; }
        public int ProviderId { get; set; }
        public int ClinicId { get; set; }
        public int DaysFromToday { get; set; }
        public TimeSpan Time { get; set; }
        public int Duration { get; set; } = 15;
        public AppointmentStatus Status { get; set; } = AppointmentStatus.Scheduled;
        public int TypeId { get; set; }
        public int ReasonId { get; set; }
        public string Comments { get; set; }
    }
}
