namespace SelleLio.Models
{
    /// <summary>
    /// A reason for cancelling a general script medication.
    /// </summary>
    public class GeneralScriptCancelType
    {
        public int CancelTypeId { get; set; }
    }
}
