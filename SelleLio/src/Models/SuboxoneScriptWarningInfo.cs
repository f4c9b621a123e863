/*
 * Warning details for a suboxone script, the same as for any opioid script.
 */
namespace SelleLio.Models
{
    public class SuboxoneScriptWarningInfo : OpioidScriptWarningInfo
    {
    }
}
