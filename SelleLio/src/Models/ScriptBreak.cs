/*
 * Options for a script break, with NotSet as the zero default.
 */
namespace SelleLio.Models
{
    public enum ScriptBreak
    {
        NotSet,
        SampleDay,
        DayAfter
    }    
}
