/*
 * Waiting room grouping choices, with All as the zero default.
 */
namespace SelleLio.Models
{
    public enum WaitingRoomGroup
    {
        All,
        Uncompleted,
        InFacility
    }
}
