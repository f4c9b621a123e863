/*
 * Adds nothing; all its members come from ScriptPrefillModel.
 */
namespace SelleLio.Models
{
    public class GeneralScriptPrefillModel : ScriptPrefillModel
    {
    }
}
