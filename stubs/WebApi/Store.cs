// Stands in for the clinic's web API, which cannot be had here: the in-memory store the routes
// compute their replies from, loaded from seed.json.
using System.Security.Cryptography;
using Newtonsoft.Json;
using SelleLio.Models;

namespace WebApi
{
    /// <summary>
    /// Everything the server holds. Routes lock <see cref="Sync"/> around changes.
    /// </summary>
    public partial class Store
    {
        [JsonIgnore]
        public readonly object Sync = new object();

        /// <summary>
        /// The version the store page shows (UpdateCheckerDroid compares it with the installed one).
        /// </summary>
        public string StoreVersion { get; set; } = "1.0.0";

        public List<StoreUser> Users { get; set; } = new List<StoreUser>();
        public List<StoreClinic> Clinics { get; set; } = new List<StoreClinic>();
        public List<ProviderModel> Providers { get; set; } = new List<ProviderModel>();
        public List<StorePatient> Patients { get; set; } = new List<StorePatient>();

        /// <summary>
        /// Activity log entries as posted, with the session's user id and the time received.
        /// </summary>
        public List<ActivityLogModel> ActivityLog { get; set; } = new List<ActivityLogModel>();

        /// <summary>
        /// Mobile sign-in tokens issued by auth/tokens: token → user id.
        /// </summary>
        public Dictionary<string, int> Tokens { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Open sessions: session cookie value → user id.
        /// </summary>
        public Dictionary<string, int> Sessions { get; set; } = new Dictionary<string, int>();

        public static Store Load(string seedPath)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seedPath), Wire.Settings);
            store.Prepare();
            return store;
        }

        /// <summary>
        /// Fills what the seed leaves to be computed (names, dates relative to today).
        /// </summary>
        void Prepare()
        {
            foreach (var user in Users)
            {
                user.Permissions = StoreUser.PermissionsExcept(user.Denied);
            }
            foreach (var patient in Patients)
            {
                patient.FullName ??= patient.LastName + ", " + patient.FirstName;
            }
            PrepareAppointments();
            PrepareNotes();
            PrepareScripts();
        }

        public StoreUser FindUser(string userName) =>
            Users.FirstOrDefault(u => string.Equals(u.UserName, userName?.Trim(), StringComparison.OrdinalIgnoreCase));

        public StoreUser UserById(int id) => Users.FirstOrDefault(u => u.Id == id);

        public StoreUser SessionUser(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }
            lock (Sync)
            {
                return Sessions.TryGetValue(sessionId, out int userId) ? UserById(userId) : null;
            }
        }

        public string OpenSession(StoreUser user)
        {
            string id = NewSecret();
            lock (Sync)
            {
                Sessions[id] = user.Id;
            }
            return id;
        }

        public static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        public StoreClinic Clinic(int id) => Clinics.FirstOrDefault(c => c.ClinicId == id);

        public ProviderModel Provider(int id) => Providers.FirstOrDefault(p => p.Id == id);

        public StorePatient Patient(int id) => Patients.FirstOrDefault(p => p.Id == id);

        /// <summary>
        /// The providers this user may see (all when the seed names none).
        /// </summary>
        public IEnumerable<ProviderModel> ProvidersOf(StoreUser user) =>
            Providers.Where(p => user.ProviderIds == null || user.ProviderIds.Count == 0 || user.ProviderIds.Contains(p.Id));

        /// <summary>
        /// The clinics this user works in (all when the seed names none).
        /// </summary>
        public IEnumerable<StoreClinic> ClinicsOf(StoreUser user) =>
            Clinics.Where(c => user.ClinicIds == null || user.ClinicIds.Count == 0 || user.ClinicIds.Contains(c.ClinicId));

        /// <summary>
        /// The patients of the clinics this user works in.
        /// </summary>
        public IEnumerable<StorePatient> PatientsOf(StoreUser user)
        {
            var clinicIds = ClinicsOf(user).Select(c => c.ClinicId).ToHashSet();
            return Patients.Where(p => clinicIds.Contains(p.ClinicId));
        }
    }

    /// <summary>
    /// A user of the clinic's system: sign-in name, password, two-factor and permissions.
    /// </summary>
    public class StoreUser
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// The current two-factor code (a fixed code stands in for the authenticator); null: no
        /// two-factor.
        /// </summary>
        public string TwoFactorCode { get; set; }

        /// <summary>
        /// One-time recovery codes; each is used up by a sign-in.
        /// </summary>
        public List<string> RecoveryCodes { get; set; } = new List<string>();

        /// <summary>
        /// The permission flags this user lacks; every other PermissionsModel flag is granted.
        /// </summary>
        public List<string> Denied { get; set; } = new List<string>();

        public List<int> ClinicIds { get; set; } = new List<int>();
        public List<int> ProviderIds { get; set; } = new List<int>();

        /// <summary>
        /// Whether this user may auto-sign scripts (no drawn signature needed).
        /// </summary>
        public bool CanAutoSign { get; set; }

        /// <summary>
        /// The signature image put on scripts this user auto-signs (base64 in the seed).
        /// </summary>
        public byte[] SignatureImage { get; set; }

        [JsonIgnore]
        public PermissionsModel Permissions { get; set; }

        [JsonIgnore]
        public bool HasTwoFactor => !string.IsNullOrEmpty(TwoFactorCode);

        public UserModel ToModel() => new UserModel { Id = Id, Permissions = Permissions };

        public static PermissionsModel PermissionsExcept(ICollection<string> denied)
        {
            var permissions = new PermissionsModel();
            foreach (var property in typeof(PermissionsModel).GetProperties().Where(p => p.PropertyType == typeof(bool)))
            {
                property.SetValue(permissions, denied == null || !denied.Contains(property.Name));
            }
            return permissions;
        }
    }

    public class StoreClinic
    {
        public int ClinicId { get; set; }
        public string ClinicName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }

        /// <summary>
        /// Whether scripts can be sent to the clinic's printer.
        /// </summary>
        public bool HasRemotePrinter { get; set; }

        /// <summary>
        /// The clinic's opening hours: days of the week (0 = Sunday) and "HH:mm" from/to.
        /// </summary>
        public List<DayOfWeek> OpenDays { get; set; } = new List<DayOfWeek>();
        public TimeSpan OpenFrom { get; set; }
        public TimeSpan OpenTo { get; set; }
    }

    /// <summary>
    /// A patient as the clinic keeps it: the app's PatientModel plus what only the server knows.
    /// </summary>
    public class StorePatient : PatientModel
    {
        public string Email { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public int PharmacyId { get; set; }
        public bool SelfPay { get; set; }
        public List<string> Requisitions { get; set; } = new List<string>();
        public string HomePhone { get; set; }
        public string PostalCode { get; set; }
        public string Province { get; set; }
        public bool IsConsentToBeContacted { get; set; }
        public string EmergencyContact { get; set; }
        public PatientType Classification { get; set; }
        public string AlertMessage { get; set; }
        public int ReferredById { get; set; }

        /// <summary>
        /// Days before today on which a dose was missed.
        /// </summary>
        public List<int> MissedDoseDaysAgo { get; set; } = new List<int>();

        /// <summary>
        /// The urine sample days as day numbers 1 (Sunday) to 7, e.g. "25" for Monday and Thursday.
        /// </summary>
        public string UrineDays { get; set; }

        /// <summary>
        /// The sample schedule's colour (null: none) and its description.
        /// </summary>
        public SampleScheduleColor? SampleScheduleColour { get; set; }
        public string SampleScheduleDescription { get; set; }
        public int SamplePeriodWeeks { get; set; } = 1;
        public int? LastSampleDaysAgo { get; set; }

        [JsonIgnore]
        public DateTime? LastSampleDate { get; set; }
        public List<SeedSample> Samples { get; set; } = new List<SeedSample>();

        /// <summary>
        /// The names of the primary tags that are on, and the chosen option of each secondary tag.
        /// </summary>
        public List<string> PrimaryTagsOn { get; set; } = new List<string>();
        public Dictionary<string, string> SecondaryTagValues { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The photo (image bytes, base64 in the seed); null: no photo.
        /// </summary>
        public byte[] Photo { get; set; }

        /// <summary>
        /// Just the app's PatientModel (what goes on the wire).
        /// </summary>
        public PatientModel ToModel() => new PatientModel
        {
            Id = Id, FullName = FullName, FirstName = FirstName, LastName = LastName, MiddleName = MiddleName,
            Gender = Gender, ClinicId = ClinicId, ProviderId = ProviderId, BirthDate = BirthDate, RecordId = RecordId,
            HealthCard = HealthCard, HealthCardVersion = HealthCardVersion, ShowAlertSymbol = ShowAlertSymbol,
            PhoneMobile = PhoneMobile, IsActive = IsActive,
        };
    }
}
