// Stands in for the clinic's web API, which cannot be had here: patient search (the other patient
// routes are in PatientRecordRoutes.cs).
using SelleLio.Models;

namespace WebApi
{
    public static partial class PatientRoutes
    {
        public static void Map(WebApplication app)
        {
            // One page of the patients matching the filter, sorted by last then first name.
            app.MapGet("/patient-search", (HttpContext context) =>
            {
                var query = context.Request;
                if (!Enum.TryParse(query.Query["filterField"], true, out PatientSearchFilterTypes field))
                {
                    return Wire.Error(400, "Unknown search filter");
                }
                string value = query.Query["filterValue"].ToString().Trim();
                bool active = query.Flag("active", true);
                int provider = query.Int("provider");
                int clinic = query.Int("clinic");
                int pharmacy = query.Int("pharmacy");
                int from = Math.Max(0, query.Int("fromRecordNum"));
                int to = Math.Max(from, query.Int("toRecordNum", from + 20));
                bool ascending = query.Flag("isAscending", true);
                string sortColumn = query.Query["sortColumn"].ToString();

                var store = WebApiServer.Store;
                List<StorePatient> found;
                lock (store.Sync)
                {
                    found = store.PatientsOf(context.SignedIn())
                        .Where(p => p.IsActive == active
                            && (provider == 0 || p.ProviderId == provider)
                            && (clinic == 0 || p.ClinicId == clinic)
                            && (pharmacy == 0 || p.PharmacyId == pharmacy)
                            && Matches(store, p, field, value))
                        .ToList();
                }
                IEnumerable<StorePatient> sorted = sortColumn.Equals("RecordNumber", StringComparison.OrdinalIgnoreCase)
                    ? found.OrderBy(p => p.RecordId, StringComparer.OrdinalIgnoreCase)
                    : found.OrderBy(p => p.LastName, StringComparer.OrdinalIgnoreCase).ThenBy(p => p.FirstName, StringComparer.OrdinalIgnoreCase).ThenBy(p => p.Id);
                if (!ascending)
                {
                    sorted = sorted.Reverse();
                }
                var page = sorted.Skip(from).Take(to - from).Select(p => p.ToModel()).ToList();
                return Wire.Json(new PatientSearchResult
                {
                    ListOfPatients = page,
                    PatientCount = found.Count,
                    PatientRowNumberFrom = from,
                    PatientRowNumberTo = from + page.Count,
                    SortColumn = string.IsNullOrEmpty(sortColumn) ? "LastNameFirstName" : sortColumn,
                    SortOrderAscending = ascending,
                });
            });

            MapPatient(app);
        }

        static partial void MapPatient(WebApplication app);

        /// <summary>
        /// Whether the patient matches the search field and value (an empty value matches all).
        /// Names match by contained text, numbers by their start (spaces and dashes ignored).
        /// </summary>
        static bool Matches(Store store, StorePatient p, PatientSearchFilterTypes field, string value)
        {
            if (field == PatientSearchFilterTypes.SelfPay)
            {
                return p.SelfPay;
            }
            if (value.Length == 0)
            {
                return true;
            }
            switch (field)
            {
                case PatientSearchFilterTypes.PatientName:
                    return NameMatches(p, value);
                case PatientSearchFilterTypes.HealthNumber:
                    return StartsWith(p.HealthCard, value);
                case PatientSearchFilterTypes.RecordNumber:
                    return StartsWith(p.RecordId, value);
                case PatientSearchFilterTypes.PhoneNumber:
                    return Digits(p.PhoneMobile).Contains(Digits(value)) && Digits(value).Length > 0;
                case PatientSearchFilterTypes.RequisitionNumber:
                    return p.Requisitions.Any(r => StartsWith(r, value));
                case PatientSearchFilterTypes.ScriptNumber:
                    return store.ScriptKeysOf(p.Id).Any(k => StartsWith(k, value));
                case PatientSearchFilterTypes.SiteId:
                    return p.ClinicId.ToString() == value;
                case PatientSearchFilterTypes.ProviderId:
                    return p.ProviderId.ToString() == value;
                case PatientSearchFilterTypes.PharmacyId:
                    return p.PharmacyId.ToString() == value;
                default:
                    return NameMatches(p, value) || StartsWith(p.RecordId, value) || StartsWith(p.HealthCard, value);
            }
        }

        /// <summary>
        /// "smi", "Smith, J", "John Smith" all find John Smith.
        /// </summary>
        static bool NameMatches(StorePatient p, string value) =>
            new[] { p.FullName, p.LastName + ", " + p.FirstName, p.FirstName + " " + p.LastName, p.FirstName + " " + p.MiddleName + " " + p.LastName }
                .Any(n => n != null && n.Contains(value, StringComparison.OrdinalIgnoreCase));

        static bool StartsWith(string text, string value) =>
            text != null && Compact(text).StartsWith(Compact(value), StringComparison.OrdinalIgnoreCase);

        static string Compact(string text) => new string(text.Where(c => c != ' ' && c != '-').ToArray());

        static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());
    }
}
