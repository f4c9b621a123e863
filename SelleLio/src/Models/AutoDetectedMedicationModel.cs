namespace SelleLio.Models
{
    /// <summary>
    /// A medication the server found in the text of a comment-based script, for the user to
    /// confirm.
    /// </summary>
    public class AutoDetectedMedicationModel
    {
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The patient's comment on this medication; empty shows the add icon.
        /// </summary>
        public string MedicationComment { get; set; } = string.Empty;

        public bool IsConfirmed { get; set; }
    }
}
