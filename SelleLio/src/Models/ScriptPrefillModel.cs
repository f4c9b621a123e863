using System.Collections.Generic;

namespace SelleLio.Models
{
    /// <summary>
    /// The choices and defaults for a new script. The three lists must not be empty: the form
    /// falls back to their first entries.
    /// </summary>
    public abstract class ScriptPrefillModel
    {
        public List<ScriptProviderModel> Providers { get; set; } = new List<ScriptProviderModel>();
        public List<ScriptClinicModel> Clinics { get; set; } = new List<ScriptClinicModel>();
        public List<ScriptPharmacyModel> Pharmacies { get; set; } = new List<ScriptPharmacyModel>();

        public int ProviderId { get; set; }
        public int ClinicId { get; set; }
        public int PharmacyId { get; set; }

        /// <summary>
        /// Whether the signed-in provider's stored signature can sign the script.
        /// </summary>
        public bool CanAutoSign { get; set; }
    }
}
