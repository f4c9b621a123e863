namespace SelleLio.Models
{
    /// <summary>
    /// Whether a signed script can be faxed or remote-printed to its pharmacy.
    /// </summary>
    public class PrintInfoModel
    {
        public bool IsFaxable { get; set; }
        public bool IsRemotePrintable { get; set; }
    }
}
