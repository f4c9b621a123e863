// Stands in for the clinic's web API, which cannot be had here: the scripts the server keeps (every
// kind in one record) and how each is shown to the app in its own model class.
using Newtonsoft.Json;
using SelleLio.Infrastructure.Types;
using SelleLio.Models;

namespace WebApi
{
    public partial class Store
    {
        public List<StoreScript> Scripts { get; set; } = new List<StoreScript>();

        /// <summary>
        /// The medications the detection finds by name in a script's comments.
        /// </summary>
        public List<StoreMedicationName> Medications { get; set; } = new List<StoreMedicationName>();
        public List<QuickMedModel> QuickMeds { get; set; } = new List<QuickMedModel>();
        public List<CancelType> ScriptCancelTypes { get; set; } = new List<CancelType>();
        public List<CancelType> GeneralCancelTypes { get; set; } = new List<CancelType>();

        /// <summary>
        /// The days the clinic is closed (days from today in the seed).
        /// </summary>
        public List<int> BlackoutDaysFromToday { get; set; } = new List<int>();

        /// <summary>
        /// Medication comments: one per patient and medication.
        /// </summary>
        public List<MedicationCommentModel> MedicationComments { get; set; } = new List<MedicationCommentModel>();

        /// <summary>
        /// Every fax and remote print sent, in order.
        /// </summary>
        public List<ScriptDelivery> Deliveries { get; set; } = new List<ScriptDelivery>();

        void PrepareScripts()
        {
            foreach (var script in Scripts)
            {
                script.CreatedDate = DateTime.Today.AddDays(script.CreatedDaysFromToday ?? Math.Min(0, script.StartDaysFromToday)).AddHours(10 + script.Id % 7);
                script.StartDate = DateTime.Today.AddDays(script.StartDaysFromToday);
                script.EndDate = script.StartDate.AddDays(Math.Max(1, script.Days) - 1);
                script.ScriptKey ??= KeyPrefix(script.Type) + (1000 + script.Id);
                if (script.CancelDaysFromToday.HasValue)
                {
                    script.IsCancelled = true;
                    script.CancelDate = DateTime.Today.AddDays(script.CancelDaysFromToday.Value);
                }
                if (script.IsSigned && script.Signature == null)
                {
                    script.Signature = UserById(script.ProviderId)?.SignatureImage;
                }
                foreach (var medication in script.Medications)
                {
                    var name = Medications.FirstOrDefault(m => m.Id == medication.MedicationId);
                    medication.Name ??= name?.Name;
                    medication.Directions ??= name?.Directions;
                    medication.StartDate = DateTime.Today.AddDays(medication.StartDaysFromToday ?? script.StartDaysFromToday);
                    medication.EndDate = medication.StartDate.AddDays(Math.Max(1, medication.Days) - 1);
                    if (medication.CancelDaysFromToday.HasValue)
                    {
                        medication.IsCancelled = true;
                        medication.CancelDate = DateTime.Today.AddDays(medication.CancelDaysFromToday.Value);
                    }
                }
            }
        }

        public static string KeyPrefix(ScriptDrugType type) => type switch
        {
            ScriptDrugType.Methadone => "MS",
            ScriptDrugType.Suboxone => "SB",
            ScriptDrugType.General => "GS",
            _ => "CB",
        };

        public int NextScriptId() => Scripts.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;

        public int NextMedicationLineId() => Scripts.SelectMany(s => s.Medications).Select(m => m.Id).DefaultIfEmpty(0).Max() + 1;

        public IEnumerable<string> ScriptKeysOf(int patientId) => Scripts.Where(s => s.PatientId == patientId).Select(s => s.ScriptKey);

        /// <summary>
        /// The other scripts of the same series (several pharmacies for one course).
        /// </summary>
        public List<StoreScript> Series(StoreScript script) =>
            script.SeriesId == 0 ? new List<StoreScript> { script } : Scripts.Where(s => s.SeriesId == script.SeriesId).ToList();

        public bool IsAssociated(StoreScript script) => script.SeriesId != 0 && Scripts.Any(s => s.SeriesId == script.SeriesId && s.Id != script.Id);

        public PrintInfoModel PrintInfo(StoreScript script) => new PrintInfoModel
        {
            IsFaxable = !string.IsNullOrEmpty(Pharmacy(script.PharmacyId)?.Fax),
            IsRemotePrintable = Clinic(script.ClinicId)?.HasRemotePrinter == true,
        };

        public List<DateTime> BlackoutDates => BlackoutDaysFromToday.Select(d => DateTime.Today.AddDays(d)).ToList();

        /// <summary>
        /// The fields every kind shares.
        /// </summary>
        T Fill<T>(T model, StoreScript script) where T : ScriptModel
        {
            var provider = Provider(script.ProviderId);
            var user = UserById(script.ProviderId);
            var pharmacy = Pharmacy(script.PharmacyId);
            var clinic = Clinic(script.ClinicId);
            model.Id = script.Id;
            model.Type = script.Type;
            model.ScriptKey = script.ScriptKey;
            model.Comments = script.Comments;
            model.Provider = new ScriptProviderModel { Id = script.ProviderId, FirstName = provider?.FirstName ?? user?.FirstName, LastName = provider?.LastName ?? user?.LastName };
            model.Pharmacy = pharmacy == null ? null : new ScriptPharmacyModel { Id = pharmacy.Id, Name = pharmacy.Name, City = pharmacy.CityName };
            model.Clinic = clinic == null ? null : new ScriptClinicModel { Id = clinic.ClinicId, Name = clinic.ClinicName };
            model.IsSigned = script.IsSigned;
            model.PrintInfo = PrintInfo(script);
            model.PrintCount = script.PrintCount;
            model.CreatedDate = script.CreatedDate;
            return model;
        }

        public OpioidScriptModel ToOpioidModel(StoreScript script)
        {
            OpioidScriptModel model = script.Type == ScriptDrugType.Methadone ? new MethadoneScriptModel() : new SuboxoneScriptModel();
            Fill(model, script);
            model.DrugType = script.DrugType;
            model.DoseInterval = script.DoseInterval;
            model.Dose1 = script.Dose1;
            model.Dose2 = script.Dose2;
            model.Dose3 = script.Dose3;
            model.Dose4 = script.Dose4;
            model.DispenseInstructions = script.DispenseInstructions;
            model.StartDate = script.StartDate;
            model.EndDate = script.EndDate;
            model.ActualEndDate = script.ActualEndDate;
            model.IsCancelled = script.IsCancelled;
            model.IsCancellable = !script.IsCancelled && script.ActualEndDate >= DateTime.Today;
            model.CancellationReason = script.CancellationReason;
            model.IsAssociatedWithOtherScripts = IsAssociated(script);
            model.MonitorDays = script.MonitorDays;
            model.ExplicitMonitorDays = ExplicitMonitorDays(script);
            return model;
        }

        public GeneralScriptModel ToGeneralModel(StoreScript script)
        {
            var model = Fill(new GeneralScriptModel(), script);
            model.IsCommentBased = script.IsCommentBased;
            model.MedicationString = MedicationString(script);
            model.Medications = script.Medications.Select(m => new GeneralScriptMedicationModel
            {
                Id = m.Id, EndDate = m.EndDate, IsCancelled = m.IsCancelled, CancelDate = m.CancelDate, CancelTypeId = m.CancelTypeId,
            }).ToList();
            model.EarliestStartDate = script.EarliestStartDate;
            model.LatestEndDate = script.LatestEndDate;
            model.IsCancelled = script.IsCancelled;
            model.CancelDate = script.CancelDate;
            model.PatientMedicationCommentExist = script.Medications.Any(m => MedicationComments.Any(c => c.PatientID == script.PatientId && c.MedicationID == m.MedicationId));
            return model;
        }

        public UnsignedScriptModel ToUnsignedModel(StoreScript script, StoreUser user)
        {
            UnsignedScriptModel model;
            switch (script.Type)
            {
                case ScriptDrugType.Methadone:
                case ScriptDrugType.Suboxone:
                    UnsignedOpioidScriptModel opioid = script.Type == ScriptDrugType.Methadone ? new UnsignedMethadoneScriptModel() : new UnsignedSuboxoneScriptModel();
                    opioid.DrugType = script.DrugType;
                    opioid.DoseInterval = script.DoseInterval;
                    opioid.Dose1 = script.Dose1;
                    opioid.Dose2 = script.Dose2;
                    opioid.Dose3 = script.Dose3;
                    opioid.Dose4 = script.Dose4;
                    opioid.StartDate = script.StartDate;
                    opioid.EndDate = script.EndDate;
                    opioid.MonitorDays = script.MonitorDays;
                    opioid.ExplicitMonitorDays = ExplicitMonitorDays(script);
                    model = opioid;
                    break;
                case ScriptDrugType.General:
                    model = new UnsignedGeneralScriptModel
                    {
                        IsCommentBased = script.IsCommentBased,
                        MedicationString = MedicationString(script),
                        EarliestStartDate = script.EarliestStartDate,
                        LatestEndDate = script.LatestEndDate,
                    };
                    break;
                default:
                    model = new UnsignedCannabinoidScriptModel
                    {
                        DailyQuantity = script.DailyQuantity,
                        StartDate = script.StartDate,
                        EndDate = script.EndDate,
                        FullDuration = script.Days + " days",
                    };
                    break;
            }
            Fill(model, script);
            model.Patient = Patient(script.PatientId)?.ToModel();
            model.CanManualSign = script.ProviderId == user.Id;
            model.CanAutoSign = script.ProviderId == user.Id && script.AllowAutoSign && user.CanAutoSign;
            model.IsAssociatedWithOtherScripts = IsAssociated(script);
            return model;
        }

        public List<ExplicitMonitorDayModel> ExplicitMonitorDays(StoreScript script) => script.ExplicitMonitorDayOffsets
            .Select(d => script.StartDate.AddDays(d))
            .Select(d => new ExplicitMonitorDayModel { Date = d, Status = d < DateTime.Today ? "Dispensed" : "Scheduled" })
            .ToList();

        /// <summary>
        /// A general script's medications in a line each ("Name directions"); a comment-based one
        /// without medications shows its comments' first line.
        /// </summary>
        public static string MedicationString(StoreScript script) => script.Medications.Count > 0
            ? string.Join("\n", script.Medications.Select(m => (m.Name + " " + m.Directions).Trim()))
            : (script.Comments ?? "").Split('\n')[0].Trim();

        public CurrentOpioidScriptModel CurrentOpioidScript(int patientId)
        {
            var current = Scripts
                .Where(s => s.PatientId == patientId && s.IsOpioid && !s.IsCancelled && s.StartDate <= DateTime.Today && s.ActualEndDate >= DateTime.Today)
                .OrderByDescending(s => s.StartDate).FirstOrDefault();
            if (current == null)
            {
                return new CurrentOpioidScriptModel { HasActiveScript = false };
            }
            return new CurrentOpioidScriptModel
            {
                HasActiveScript = true,
                Type = current.Type,
                DrugType = current.DrugType,
                ExpiresToday = current.ActualEndDate == DateTime.Today,
                ExpirationDate = current.ActualEndDate,
                LastDoseDate = DateTime.Today.AddDays(-1),
                DailyTotal = OpioidDoses.Total(current.DoseInterval, current.Dose1, current.Dose2, current.Dose3, current.Dose4),
                Level = current.MonitorDays == null ? null : "Carries: " + (7 - MonitoredCount(current.MonitorDays)) + " per week",
                MonitorDays = current.MonitorDays,
            };
        }

        public List<CannabisScriptDashboardModel> CurrentCannabinoidScripts(int patientId) => Scripts
            .Where(s => s.PatientId == patientId && s.Type == ScriptDrugType.Cannabinoid && !s.IsCancelled && s.ActualEndDate >= DateTime.Today)
            .Select(s => new CannabisScriptDashboardModel
            {
                DailyQuantity = (double)s.DailyQuantity,
                MaxTHCPercentage = s.MaxThcPercentage,
                Duration = s.Days,
                DurationType = DurationType.Days,
                ScriptDate = s.StartDate,
                EndDate = s.EndDate,
                PharmacyName = Pharmacy(s.PharmacyId)?.Name,
            }).ToList();

        public List<GeneralScriptMedicationModel> CurrentMedications(int patientId) => Scripts
            .Where(s => s.PatientId == patientId && s.Type == ScriptDrugType.General && !s.IsCancelled)
            .SelectMany(s => s.Medications)
            .Where(m => !m.IsCancelled && m.EndDate >= DateTime.Today)
            .Select(m => new GeneralScriptMedicationModel { Id = m.Id, EndDate = m.EndDate })
            .ToList();

        public static int MonitoredCount(IMonitorDays days) => days == null ? 0 : new[]
        {
            days.IsSundayMonitored, days.IsMondayMonitored, days.IsTuesdayMonitored, days.IsWednesdayMonitored,
            days.IsThursdayMonitored, days.IsFridayMonitored, days.IsSaturdayMonitored,
        }.Count(b => b);

        public static bool IsMonitored(IMonitorDays days, DayOfWeek day) => days != null && day switch
        {
            DayOfWeek.Sunday => days.IsSundayMonitored,
            DayOfWeek.Monday => days.IsMondayMonitored,
            DayOfWeek.Tuesday => days.IsTuesdayMonitored,
            DayOfWeek.Wednesday => days.IsWednesdayMonitored,
            DayOfWeek.Thursday => days.IsThursdayMonitored,
            DayOfWeek.Friday => days.IsFridayMonitored,
            _ => days.IsSaturdayMonitored,
        };
    }

    /// <summary>
    /// A script of any kind as the server keeps it. The seed gives dates as days from today.
    /// </summary>
    public class StoreScript
    {
        public int Id { get; set; }
        public ScriptDrugType Type { get; set; }
        public string ScriptKey { get; set; }
        public int PatientId { get; set; }
        public int ProviderId { get; set; }
        public int ClinicId { get; set; }
        public int PharmacyId { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// Scripts with the same series id were written together for several pharmacies.
        /// </summary>
        public int SeriesId { get; set; }

        public bool IsSigned { get; set; }

        /// <summary>
        /// The signature image (the drawn PNG, or the provider's stored image when auto-signed).
        /// </summary>
        public byte[] Signature { get; set; }

        /// <summary>
        /// Whether this script may be auto-signed (the user needs the permission too).
        /// </summary>
        public bool AllowAutoSign { get; set; } = true;
        public int PrintCount { get; set; }
        public int? CreatedDaysFromToday { get; set; }
        public DateTime CreatedDate { get; set; }

        public int StartDaysFromToday { get; set; }

        /// <summary>
        /// The length in days (end = start + days - 1).
        /// </summary>
        public int Days { get; set; } = 14;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        [JsonIgnore]
        public DateTime ActualEndDate => IsCancelled && CancelDate.HasValue && CancelDate.Value.Date < EndDate ? CancelDate.Value.Date : EndDate;

        [JsonIgnore]
        public bool IsOpioid => Type == ScriptDrugType.Methadone || Type == ScriptDrugType.Suboxone;

        public bool IsCancelled { get; set; }
        public int? CancelDaysFromToday { get; set; }
        public DateTime? CancelDate { get; set; }
        public int CancelTypeId { get; set; }
        public string CancellationReason { get; set; }
        public DoseCancelTypeEnum? CarryCancelType { get; set; }
        public DoseCancelTypeEnum? InStockCancelType { get; set; }

        // Opioid scripts
        public string DrugType { get; set; }
        public string DoseInterval { get; set; } = OpioidScriptDoseIntervals.OD;
        public decimal Dose1 { get; set; }
        public decimal Dose2 { get; set; }
        public decimal Dose3 { get; set; }
        public decimal Dose4 { get; set; }
        public string DispenseInstructions { get; set; }
        public ScriptBreak ScriptBreak { get; set; }
        public MonitorDays MonitorDays { get; set; }

        /// <summary>
        /// For a series: the monitored days as days from the start.
        /// </summary>
        public List<int> ExplicitMonitorDayOffsets { get; set; } = new List<int>();

        // General scripts
        public bool IsCommentBased { get; set; }
        public List<StoreMedication> Medications { get; set; } = new List<StoreMedication>();

        [JsonIgnore]
        public DateTime EarliestStartDate => Medications.Count > 0 ? Medications.Min(m => m.StartDate) : StartDate;

        [JsonIgnore]
        public DateTime LatestEndDate => Medications.Count > 0 ? Medications.Max(m => m.EndDate) : EndDate;

        // Cannabinoid scripts
        public decimal DailyQuantity { get; set; }
        public double MaxThcPercentage { get; set; }
    }

    /// <summary>
    /// One medication line of a general script.
    /// </summary>
    public class StoreMedication
    {
        public int Id { get; set; }

        /// <summary>
        /// The medication's id in <see cref="Store.Medications"/>.
        /// </summary>
        public int MedicationId { get; set; }
        public string Name { get; set; }
        public string Directions { get; set; }
        public int? StartDaysFromToday { get; set; }
        public int Days { get; set; } = 30;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsCancelled { get; set; }
        public int? CancelDaysFromToday { get; set; }
        public DateTime? CancelDate { get; set; }
        public int CancelTypeId { get; set; }
    }

    public class StoreMedicationName
    {
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The usual directions, used when a detected medication goes on a script.
        /// </summary>
        public string Directions { get; set; }
        public int Days { get; set; } = 30;
    }

    /// <summary>
    /// A fax or remote print of a script.
    /// </summary>
    public class ScriptDelivery
    {
        public int ScriptId { get; set; }
        public string ScriptKey { get; set; }

        /// <summary>
        /// "Fax" or "RemotePrint".
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// The pharmacy's fax number or the clinic's printer.
        /// </summary>
        public string To { get; set; }
        public int UserId { get; set; }
        public DateTime Time { get; set; }
    }
}
