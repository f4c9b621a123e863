using System;

namespace SelleLio.Models
{
    /// <summary>
    /// A day in the last week on which the patient missed an opioid dose.
    /// </summary>
    public class MissedOpioidDoseModel
    {
        public DateTime DoseDate { get; set; }
    }
}
