/*
 * Sample test outcome, with Clear as the zero and default value.
 */
namespace SelleLio.Models
{
    public enum SampleTestStatus
    {
        Clear,
        Abnormal,
        Invalid
    }
}
