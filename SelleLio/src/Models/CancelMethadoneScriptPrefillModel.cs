/*
 * Methadone cancel prefill; inherits every shared opioid cancel field unchanged.
 */
namespace SelleLio.Models
{
    public class CancelMethadoneScriptPrefillModel : CancelOpioidScriptPrefillModel
    {

    }
}
