/*
 * Answers whether a given DayOfWeek is monitored.
 */
using System;

namespace SelleLio.Models
{
    public interface IMonitorDaysInfo
    {
        bool IsDayOfWeekMonitored(DayOfWeek dayOfWeek);
    }
}
