/*
 * Date helpers for finding the next given weekday, choosing the later or earlier of two dates, and
 * listing each calendar day in a range.
 */
using System;
using System.Collections.Generic;

namespace SelleLio.Models
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Recurses one day at a time, returning startDate itself when it already falls on
        /// dayOfWeek and otherwise at most six days later, keeping the time of day.
        /// </summary>
        public static DateTime NextDayOfWeek(this DateTime startDate, DayOfWeek dayOfWeek)
        {
            if (startDate.DayOfWeek == dayOfWeek)
            {
                return startDate;
            }
            return NextDayOfWeek(startDate.AddDays(1), dayOfWeek);
        }

        public static DateTime Maximum(DateTime date1, DateTime date2)
        {
            return date1 > date2 
                ? date1 
                : date2;
        }

        public static DateTime Minimum(DateTime date1, DateTime date2)
        {
            return date1 < date2
                ? date1
                : date2;
        }

        public static IEnumerable<DateTime> AllDatesUntil(this DateTime date, DateTime endDate)
        {
            // Compares dates only, so both ends are inclusive; Monday 18:00 to Wednesday 09:00
            // yields three midnights, and an end before the start yields nothing.
            for (var day = date.Date;
                 day <= endDate.Date;
                 day = day.AddDays(1))
            {
                yield return day;
            }
        }
    }
}
