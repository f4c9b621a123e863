/*
 * Suboxone form defaults; it adds nothing to the opioid prefill choices.
 */
namespace SelleLio.Models
{
    public class SuboxoneScriptPrefillModel : OpioidScriptPrefillModel
    {
    }
}
