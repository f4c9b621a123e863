/*
 * A suboxone script: opioid script fields, with Type set to Suboxone on construction.
 */
namespace SelleLio.Models
{
    public class SuboxoneScriptModel : OpioidScriptModel
    {
        public SuboxoneScriptModel()
        {
            Type = ScriptDrugType.Suboxone;
        }
    }
}
