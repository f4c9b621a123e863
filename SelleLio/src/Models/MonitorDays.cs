namespace SelleLio.Models
{
    /// <summary>
    /// The weekdays on which an opioid dose is taken under observation.
    /// </summary>
    public class MonitorDays : IMonitorDays
    {
        public bool IsSundayMonitored { get; set; }
        public bool IsMondayMonitored { get; set; }
        public bool IsTuesdayMonitored { get; set; }
        public bool IsWednesdayMonitored { get; set; }
        public bool IsThursdayMonitored { get; set; }
        public bool IsFridayMonitored { get; set; }
        public bool IsSaturdayMonitored { get; set; }
    }
}
