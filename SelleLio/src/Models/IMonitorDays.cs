/*
 * One read-write flag per weekday telling whether that day is monitored, listed from Sunday to
 * Saturday in the same order as DayOfWeek.
 */
namespace SelleLio.Models
{
    public interface IMonitorDays
    {
        bool IsSundayMonitored { get; set; }
        bool IsMondayMonitored { get; set; }
        bool IsTuesdayMonitored { get; set; }
        bool IsWednesdayMonitored { get; set; }
        bool IsThursdayMonitored { get; set; }
        bool IsFridayMonitored { get; set; }
        bool IsSaturdayMonitored { get; set; }
    }
}
