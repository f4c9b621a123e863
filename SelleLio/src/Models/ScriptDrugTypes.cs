/*
 * Holds the drug type names as string constants, for use where a script type is handled as text.
 */
namespace SelleLio.Models
{
    public class ScriptDrugTypes
    {
        public const string Methadone = "Methadone";
        public const string Suboxone = "Suboxone";
        public const string General = "General";
        public const string Cannabinoid = "Cannabinoid";
    }
}
