/*
 * Base class for the data sent when a script is created: who it is for, who writes it, which
 * clinic it is for, and the signature given as both an id and raw bytes.
 */
namespace SelleLio.Models
{
    public abstract class ScriptCreateModel
    {
        public string Comments { get; set; }
        public int PatientId { get; set; }
        public int ProviderId { get; set; }
        public int ClinicId { get; set; }
        public int SignatureId { get; set; }
        public byte[] Signature { get; set; }
    }
}
