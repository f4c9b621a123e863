/*
 * Duration units with fixed numbers; Days, with value 0, is the default.
 */
namespace SelleLio.Models
{
    public enum DurationType
    {
        Days = 0,
        Weeks = 1,
        Months = 2
    }
}
