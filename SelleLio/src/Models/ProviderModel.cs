/*
 * Holds a provider, whose JSON field UserId maps to Id.
 */
using System.Linq;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    public class ProviderModel
    {
        [JsonProperty("UserId")]
        public int Id { get; set; }

        [JsonIgnore]
        public string FullName
        {
            get
            {
                // Prefix, first name and last name are joined with single spaces, skipping null or
                // empty parts. The middle name is not included.
                var name = new[] { Prefix, FirstName, LastName }.Where(s => !string.IsNullOrEmpty(s));
                return string.Join(" ", name);
            }
        }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Prefix { get; set; }
    }
}
