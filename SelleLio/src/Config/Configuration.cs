using Newtonsoft.Json;
using System.IO;

namespace SelleLio.Config
{
    /// <summary>
    /// The addresses the app talks to, read from Configuration.json, which ships with the app.
    /// </summary>
    public class Configuration
    {
        private static Configuration _instance;

        public static Configuration Instance => _instance ?? (_instance = Load());

        public string APIServerURI { get; set; }

        public string ResetPasswordPageURI { get; set; }

        /// <summary>
        /// The store page that the update check reads the published version from.
        /// </summary>
        public string StorePageURI { get; set; }

        private static Configuration Load()
        {
            using (var stream = typeof(Configuration).Assembly.GetManifestResourceStream("SelleLio.Config.Configuration.json"))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<Configuration>(reader.ReadToEnd());
            }
        }
    }
}
