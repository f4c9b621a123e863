/*
 * A general script in the signing queue, tagged General on construction. Its Overview is its
 * medication text, and its Details line depends on whether it is comment-based.
 */
using System;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    /// <summary>
    /// An unsigned general script, comment-based or medication-based; IsCommentBased tells which
    /// sign page shows it.
    /// </summary>
    public class UnsignedGeneralScriptModel : UnsignedScriptModel
    {
        public UnsignedGeneralScriptModel()
        {
            Type = ScriptDrugType.General;
        }

        public bool IsCommentBased { get; set; }
        public string MedicationString { get; set; }
        public DateTime EarliestStartDate { get; set; }
        public DateTime LatestEndDate { get; set; }

        [JsonIgnore]
        public override string Overview => MedicationString;

        /// <summary>
        /// A comment-based script is shown by its creation date, and a medication-based one by its
        /// earliest start and latest end dates.
        /// </summary>
        [JsonIgnore]
        public override string Details => IsCommentBased
            ? $"{ScriptKey}: created {CreatedDate:ddd MMM dd, yyyy}"
            : $"{ScriptKey}: {EarliestStartDate:ddd MMM dd, yyyy} - {LatestEndDate:ddd MMM dd, yyyy}";
    }
}
