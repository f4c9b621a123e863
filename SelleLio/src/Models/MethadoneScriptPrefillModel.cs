namespace SelleLio.Models
{
    public class MethadoneScriptPrefillModel : OpioidScriptPrefillModel
    {
        /// <summary>
        /// The dose was reset to the recommended dose because the patient missed at least 7 days.
        /// </summary>
        public bool DoseResetDueToInactivity { get; set; }
    }
}
