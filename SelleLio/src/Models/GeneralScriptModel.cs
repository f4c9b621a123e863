using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    /// <summary>
    /// A general (non-opioid) script. A comment-based script is free text; a medication-based
    /// script lists its medications, each of which can be cancelled on its own.
    /// </summary>
    public class GeneralScriptModel : ScriptModel
    {
        public GeneralScriptModel()
        {
            Type = ScriptDrugType.General;
        }

        public bool IsCommentBased { get; set; }

        /// <summary>
        /// The drug names, for example "Naproxen 500 mg, Gabapentin 300 mg".
        /// </summary>
        public string MedicationString { get; set; }

        /// <summary>
        /// Always sent, empty for a comment-based script.
        /// </summary>
        public List<GeneralScriptMedicationModel> Medications { get; set; } = new List<GeneralScriptMedicationModel>();

        public DateTime EarliestStartDate { get; set; }
        public DateTime LatestEndDate { get; set; }

        public bool IsCancelled { get; set; }
        public DateTime? CancelDate { get; set; }

        /// <summary>
        /// True when the patient has comments on any of the script's medications.
        /// </summary>
        public bool PatientMedicationCommentExist { get; set; }

        [JsonIgnore]
        public override string Overview => MedicationString;

        [JsonIgnore]
        public override string Details =>
            (IsCommentBased
                ? $"{ScriptKey}: created {CreatedDate:ddd MMM dd, yyyy}"
                : $"{ScriptKey}: {EarliestStartDate:ddd MMM dd, yyyy} - {LatestEndDate:ddd MMM dd, yyyy}")
            + (IsCancelled ? " (cancelled)" : "");
    }
}
