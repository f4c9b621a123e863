/*
 * A methadone script in the signing queue, tagged Methadone so it opens the methadone sign page.
 */
namespace SelleLio.Models
{
    public class UnsignedMethadoneScriptModel : UnsignedOpioidScriptModel
    {
        public UnsignedMethadoneScriptModel()
        {
            Type = ScriptDrugType.Methadone;
        }
    }
}
