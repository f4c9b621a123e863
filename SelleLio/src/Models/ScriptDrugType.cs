/*
 * Script drug categories, numbered implicitly from Methadone at 0.
 */
namespace SelleLio.Models
{
    public enum ScriptDrugType
    {
        Methadone,
        Suboxone,
        General,
        Cannabinoid
    }
}
