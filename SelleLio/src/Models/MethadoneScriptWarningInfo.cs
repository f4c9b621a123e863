namespace SelleLio.Models
{
    public class MethadoneScriptWarningInfo : OpioidScriptWarningInfo
    {
        /// <summary>
        /// The new script changes the patient's current daily dose, from OldTotalDose to
        /// NewTotalDose (mg).
        /// </summary>
        public bool WarnAboutDoseChange { get; set; }
        public decimal OldTotalDose { get; set; }
        public decimal NewTotalDose { get; set; }
    }
}
