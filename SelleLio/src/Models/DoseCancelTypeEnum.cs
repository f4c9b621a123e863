/*
 * Cancel options are numbered from 1, so the default value 0 matches no member.
 */
namespace SelleLio.Models
{
    public enum DoseCancelTypeEnum
    {
        Cancel = 1,
        CancelAndReturn = 2,
        CancelAndDestroy = 3
    }
}
