using Newtonsoft.Json;

namespace SelleLio.Models
{
    /// <summary>
    /// A script waiting in the signed-in provider's signing queue. The server sends every kind in
    /// one list; ScriptKindConverter picks the subclass from Type.
    /// </summary>
    [JsonConverter(typeof(ScriptKindConverter))]
    public abstract class UnsignedScriptModel : ScriptModel
    {
        public PatientModel Patient { get; set; }

        public bool CanManualSign { get; set; }
        public bool CanAutoSign { get; set; }

        /// <summary>
        /// True for a multi-pharmacy opioid script, which is signed, faxed or printed with its
        /// sibling scripts.
        /// </summary>
        public bool IsAssociatedWithOtherScripts { get; set; }
    }
}
