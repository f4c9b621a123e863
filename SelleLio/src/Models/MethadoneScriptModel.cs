/*
 * Only presets Type to Methadone; deserialization may then overwrite it.
 */
namespace SelleLio.Models
{
    public class MethadoneScriptModel : OpioidScriptModel
    {
        public MethadoneScriptModel()
        {
            Type = ScriptDrugType.Methadone;
        }
    }
}
