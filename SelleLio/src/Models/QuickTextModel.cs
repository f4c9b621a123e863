/*
 * Holds a reusable text snippet under a key, plus a shortened preview of its text for display.
 */
using Newtonsoft.Json;

namespace SelleLio.Models
{
    public class QuickTextModel
    {
        public string Key { get; set; }
        public string PlainText { get; set; }

        [JsonIgnore]
        public string PlainText50
        {
            get
            {
                // Text over 50 characters is cut to 47 characters plus "...", so the preview is
                // never longer than 50 characters.
                return PlainText.Length > 50 ? PlainText.Substring(0, 47) + "..." : PlainText;
            }
        }
    }
}
