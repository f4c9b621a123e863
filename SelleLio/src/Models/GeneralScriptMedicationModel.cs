using System;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    /// <summary>
    /// One medication of a medication-based general script.
    /// </summary>
    public class GeneralScriptMedicationModel
    {
        public int Id { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsCancelled { get; set; }
        public DateTime? CancelDate { get; set; }
        public int CancelTypeId { get; set; }

        /// <summary>
        /// Marks a medication the user is cancelling now, so that only these are sent.
        /// </summary>
        [JsonIgnore]
        public bool IsCancelling { get; set; }
    }
}
