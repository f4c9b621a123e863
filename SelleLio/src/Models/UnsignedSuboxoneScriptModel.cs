/*
 * A suboxone script in the signing queue, tagged Suboxone so it opens the suboxone sign page.
 */
namespace SelleLio.Models
{
    public class UnsignedSuboxoneScriptModel : UnsignedOpioidScriptModel
    {
        public UnsignedSuboxoneScriptModel()
        {
            Type = ScriptDrugType.Suboxone;
        }
    }
}
