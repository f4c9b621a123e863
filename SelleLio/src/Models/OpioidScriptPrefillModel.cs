/*
 * Decides whether a given day is a monitored dose day for an opioid script, and holds the values a
 * script prefill form starts from. OpioidScriptMonitorDaysHelper keeps monitored days in one of
 * two formats, and IsMultiPharmacy chooses which one both query methods read. In the
 * single-pharmacy format, MonitorDays is a string of weekday digits. In the multi-pharmacy format,
 * MultiMonitorDays is a comma-separated list of 1-based day offsets from a start date. The
 * IMonitorDays constructor builds the digit string from seven weekday flags, so a
 * SinglePharmacyPrefillInfo can be passed to it. The remaining classes only carry prefill values
 * and warning flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleLio.Extensions;

namespace SelleLio.Models
{
    public class OpioidScriptMonitorDaysHelper : IMonitorDaysInfo
    {
        public string MonitorDays { get; }
        public string MultiMonitorDays { get; }
        public bool IsMultiPharmacy { get; }
        private readonly DateTime _startDate;

        public OpioidScriptMonitorDaysHelper(
            string monitorDays, 
            string multiMonitorDays, 
            bool isMultiPharmacy, 
            DateTime startDate)
        {
            MonitorDays = monitorDays;
            MultiMonitorDays = multiMonitorDays;
            IsMultiPharmacy = isMultiPharmacy;
            _startDate = startDate;
        }

        public OpioidScriptMonitorDaysHelper(IMonitorDays monitorDays)
        {
            var daysOfWeek = new List<DayOfWeek>();

            if (monitorDays.IsSundayMonitored) { daysOfWeek.Add(DayOfWeek.Sunday); }
            if (monitorDays.IsMondayMonitored) { daysOfWeek.Add(DayOfWeek.Monday); }
            if (monitorDays.IsTuesdayMonitored) { daysOfWeek.Add(DayOfWeek.Tuesday); }
            if (monitorDays.IsWednesdayMonitored) { daysOfWeek.Add(DayOfWeek.Wednesday); }
            if (monitorDays.IsThursdayMonitored) { daysOfWeek.Add(DayOfWeek.Thursday); }
            if (monitorDays.IsFridayMonitored) { daysOfWeek.Add(DayOfWeek.Friday); }
            if (monitorDays.IsSaturdayMonitored) { daysOfWeek.Add(DayOfWeek.Saturday); }

            // Digits run from 1 for Sunday to 7 for Saturday, in week order. For example, Monday,
            // Wednesday and Friday give "246". With no flags set, the string is empty and no
            // weekday digit is found in it.
            MonitorDays = daysOfWeek.Select(o => (int)o + 1).Aggregate(string.Empty, (a, b) => $"{a}{b}");
            // This constructor leaves MultiMonitorDays null and _startDate at its default.
            // IsMultiPharmacy is false, so the branches that read those two values are not taken.
            IsMultiPharmacy = false;
        }

        public bool IsDayOfWeekMonitored(DayOfWeek dayOfWeek)
        {
            if (IsMultiPharmacy)
            {
                // Turns the weekday into a concrete date from the start date, then into a 1-based
                // offset. An offset of 2 days is looked up as ",3,". Wrapping both sides in commas
                // makes the match exact, so 1 does not match inside 11.
                var date = _startDate.NextDayOfWeek(dayOfWeek);
                var days = (date.Date - _startDate.Date).Days;
                return $",{MultiMonitorDays}," .Contains($",{days + 1},");
            }
            else
            {
                // This is a plain digit search. For example, Tuesday is enum value 2, so it looks
                // for "3" in MonitorDays.
                return MonitorDays.Contains($"{(int)dayOfWeek + 1}");
            }
        }

        public bool IsDayMonitored(DateTime day)
        {
            if (IsMultiPharmacy)
            {
                // The start date itself is day 1. A date 9 days later is day 10, matched as
                // ",10,". Dates before the start give zero or negative numbers.
                var days = (day.Date - _startDate.Date).Days;
                return $",{MultiMonitorDays}," .Contains($",{days + 1},");
            }
            else
            {
                return MonitorDays.Contains($"{(int)day.DayOfWeek + 1}");
            }
        }
    }

    public abstract class OpioidScriptPrefillModel : ScriptPrefillModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime MinimumStartDate { get; set; }
        public bool DoseSetToInitialRecommendedDose { get; set; }
        public string DoseInterval { get; set; }
        public string DrugType { get; set; }
        public List<string> DrugTypes { get; set; }
        public decimal Dose1 { get; set; }
        public decimal Dose2 { get; set; }
        public decimal Dose3 { get; set; }
        public decimal Dose4 { get; set; }
        public string DispenseInstructions { get; set; }
        public ScriptBreak ScriptBreakDefault { get; set; }
        public bool IsMultiPharmacy { get; set; }
        public SinglePharmacyPrefillInfo SinglePharmacyInfo { get; set; }
        public MultiPharmacyPrefillInfo MultiPharmacyInfo { get; set; }
        public bool IsSwitching { get; set; }
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public List<DateTime> BlackoutDates { get; set; } = new List<DateTime>();
        public List<string> DoseIntervals { get; set; } = new List<string>();
    }

    public class SinglePharmacyPrefillInfo : IMonitorDays
    {
        public bool IsSundayMonitored { get; set; }
        public bool IsMondayMonitored { get; set; }
        public bool IsTuesdayMonitored { get; set; }
        public bool IsWednesdayMonitored { get; set; }
        public bool IsThursdayMonitored { get; set; }
        public bool IsFridayMonitored { get; set; }
        public bool IsSaturdayMonitored { get; set; }
        public bool IsMissingMonitorDaysInformation { get; set; }
    }

    public class MultiPharmacyPrefillInfo
    {
    }

    public class OpioidScriptWarningInfo
    {
        public bool WarnAboutGap { get; set; }
        public bool WarnAboutNoMonitorDays { get; set; }
        public bool WarnAboutWeekBetweenDoseDays { get; set; }
    }
}
