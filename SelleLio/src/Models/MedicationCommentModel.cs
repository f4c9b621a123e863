namespace SelleLio.Models
{
    /// <summary>
    /// A patient's comment on one medication.
    /// </summary>
    public class MedicationCommentModel
    {
        public int MedicationID { get; set; }
        public int PatientID { get; set; }
        public string MedicationName { get; set; }
        public string Comments { get; set; }
    }
}
