using System;

namespace SelleLio.Models
{
    /// <summary>
    /// Adds the opioid fields to the base script fields. Only the doses the interval uses count;
    /// the others are sent as 0.
    /// </summary>
    public abstract class OpioidScriptCreateModel : ScriptCreateModel
    {
        public int PharmacyId { get; set; }
        public string DrugType { get; set; }
        public string DoseInterval { get; set; }
        public decimal Dose1 { get; set; }
        public decimal Dose2 { get; set; }
        public decimal Dose3 { get; set; }
        public decimal Dose4 { get; set; }
        public string DispenseInstructions { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public ScriptBreak ScriptBreak { get; set; }
        public MonitorDays MonitorDays { get; set; }
    }
}
