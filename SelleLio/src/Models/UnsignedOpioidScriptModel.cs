/*
 * Holds an opioid script's doses, dates and monitor days, and works out the values its sign page
 * shows. How many doses are visible, the total and the text summary all come from OpioidDoses
 * applied to DoseInterval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    /// <summary>
    /// The dose, date and monitor-day fields the methadone and suboxone sign pages show; the same
    /// rules as OpioidScriptModel.
    /// </summary>
    public abstract class UnsignedOpioidScriptModel : UnsignedScriptModel
    {
        public string DrugType { get; set; }
        public string DoseInterval { get; set; }
        public decimal Dose1 { get; set; }
        public decimal Dose2 { get; set; }
        public decimal Dose3 { get; set; }
        public decimal Dose4 { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public MonitorDays MonitorDays { get; set; }
        public List<ExplicitMonitorDayModel> ExplicitMonitorDays { get; set; } = new List<ExplicitMonitorDayModel>();

        /// <summary>
        /// Each visibility flag is true when the interval has at least that many doses, so an
        /// interval with two doses shows Dose1 and Dose2 only.
        /// </summary>
        [JsonIgnore]
        public bool IsDailyDose1Visible => OpioidDoses.Count(DoseInterval) >= 1;
        [JsonIgnore]
        public bool IsDailyDose2Visible => OpioidDoses.Count(DoseInterval) >= 2;
        [JsonIgnore]
        public bool IsDailyDose3Visible => OpioidDoses.Count(DoseInterval) >= 3;
        [JsonIgnore]
        public bool IsDailyDose4Visible => OpioidDoses.Count(DoseInterval) >= 4;

        [JsonIgnore]
        public bool IsOD => OpioidDoses.Count(DoseInterval) == 1;

        [JsonIgnore]
        public decimal TotalDose => OpioidDoses.Total(DoseInterval, Dose1, Dose2, Dose3, Dose4);

        /// <summary>
        /// Counts both ends and ignores the time of day: a script from the 1st to the 30th is 29 +
        /// 1 = 30 days.
        /// </summary>
        [JsonIgnore]
        public int Length => (EndDate.Date - StartDate.Date).Days + 1;

        /// <summary>
        /// Explicit monitor days win: when the list has any entries, ShowMonitorDays is false even
        /// if MonitorDays is set.
        /// </summary>
        [JsonIgnore]
        public bool ShowExplicitMonitorDays => ExplicitMonitorDays != null && ExplicitMonitorDays.Any();

        [JsonIgnore]
        public bool ShowMonitorDays => MonitorDays != null && !ShowExplicitMonitorDays;

        /// <summary>
        /// Trim removes the leading space when DrugType is null or empty, and a trailing space when
        /// the dose summary is empty.
        /// </summary>
        [JsonIgnore]
        public override string Overview => $"{DrugType} {OpioidDoses.Describe(DoseInterval, Dose1, Dose2, Dose3, Dose4)}".Trim();

        [JsonIgnore]
        public override string Details => $"{ScriptKey}: {StartDate:ddd MMM dd, yyyy} - {EndDate:ddd MMM dd, yyyy}";
    }
}
