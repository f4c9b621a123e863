using Newtonsoft.Json;
using SelleLio.Infrastructure.Enums;

namespace SelleLio.Models
{
    /// <summary>
    /// A patient note, survey or document as listed by the server. Key is two letters and a
    /// number, for example "NT42".
    /// </summary>
    public class NoteModel
    {
        public string Key { get; set; }

        /// <summary>
        /// Note, Survey or Document.
        /// </summary>
        public DrataLorObjectName Type { get; set; }

        /// <summary>
        /// The file name of a document, extension included.
        /// </summary>
        public string Name { get; set; }

        public string Overview { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// A note without a key has not been stored yet.
        /// </summary>
        [JsonIgnore]
        public bool IsNew => string.IsNullOrEmpty(Key);
    }
}
