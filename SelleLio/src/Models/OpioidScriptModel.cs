using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    /// <summary>
    /// A signed or unsigned methadone or suboxone script as listed on the patient's OAT tab. The
    /// server sends both kinds in one list; ScriptKindConverter picks the subclass from Type.
    /// </summary>
    [JsonConverter(typeof(ScriptKindConverter))]
    public abstract class OpioidScriptModel : ScriptModel
    {
        public string DrugType { get; set; }
        public string DoseInterval { get; set; }
        public decimal Dose1 { get; set; }
        public decimal Dose2 { get; set; }
        public decimal Dose3 { get; set; }
        public decimal Dose4 { get; set; }
        public string DispenseInstructions { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// The last day the script really covers: EndDate, or the cancel date once cancelled.
        /// </summary>
        public DateTime ActualEndDate { get; set; }

        public bool IsCancelled { get; set; }
        public bool IsCancellable { get; set; }
        public string CancellationReason { get; set; }

        /// <summary>
        /// True for a multi-pharmacy script, which is faxed or printed with its sibling scripts.
        /// </summary>
        public bool IsAssociatedWithOtherScripts { get; set; }

        /// <summary>
        /// Weekly monitor days; a multi-pharmacy script has dated ExplicitMonitorDays instead.
        /// </summary>
        public MonitorDays MonitorDays { get; set; }
        public List<ExplicitMonitorDayModel> ExplicitMonitorDays { get; set; } = new List<ExplicitMonitorDayModel>();

        [JsonIgnore]
        public bool IsDailyDose1Visible => OpioidDoses.Count(DoseInterval) >= 1;
        [JsonIgnore]
        public bool IsDailyDose2Visible => OpioidDoses.Count(DoseInterval) >= 2;
        [JsonIgnore]
        public bool IsDailyDose3Visible => OpioidDoses.Count(DoseInterval) >= 3;
        [JsonIgnore]
        public bool IsDailyDose4Visible => OpioidDoses.Count(DoseInterval) >= 4;

        /// <summary>
        /// A single dose, so the daily total is not shown.
        /// </summary>
        [JsonIgnore]
        public bool IsOD => OpioidDoses.Count(DoseInterval) == 1;

        [JsonIgnore]
        public decimal TotalDose => OpioidDoses.Total(DoseInterval, Dose1, Dose2, Dose3, Dose4);

        [JsonIgnore]
        public string DoseDetails => $"{DrugType} {OpioidDoses.Describe(DoseInterval, Dose1, Dose2, Dose3, Dose4)}".Trim();

        /// <summary>
        /// Days covered, both ends included.
        /// </summary>
        [JsonIgnore]
        public int Length => (EndDate.Date - StartDate.Date).Days + 1;

        [JsonIgnore]
        public bool ShowDispenseInstructions => !string.IsNullOrEmpty(DispenseInstructions);

        [JsonIgnore]
        public bool ShowExplicitMonitorDays => ExplicitMonitorDays != null && ExplicitMonitorDays.Any();

        [JsonIgnore]
        public bool ShowMonitorDays => MonitorDays != null && !ShowExplicitMonitorDays;

        [JsonIgnore]
        public override string Overview => DoseDetails;

        [JsonIgnore]
        public override string Details =>
            $"{ScriptKey}: {StartDate:ddd MMM dd, yyyy} - {ActualEndDate:ddd MMM dd, yyyy}" + (IsCancelled ? " (cancelled)" : "");
    }
}
