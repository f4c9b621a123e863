using System;
using System.Linq;
using SelleLio.Infrastructure.Types;

namespace SelleLio.Models
{
    /// <summary>
    /// Dose arithmetic shared by the opioid script models and the dispense helpers. The interval
    /// says how many of the four dose slots are used: B.I.D. two, T.I.D. three, Q.I.D. four, and
    /// every other interval (O.D., q 2 days, q 3 days) one.
    /// </summary>
    public static class OpioidDoses
    {
        public static int Count(string interval)
        {
            switch (interval)
            {
                case OpioidScriptDoseIntervals.BID: return 2;
                case OpioidScriptDoseIntervals.TID: return 3;
                case OpioidScriptDoseIntervals.QID: return 4;
                default: return 1;
            }
        }

        /// <summary>
        /// The doses the interval uses, for example B.I.D. with 40, 20, 0, 0 gives 40, 20.
        /// </summary>
        public static decimal[] InUse(string interval, decimal dose1, decimal dose2, decimal dose3, decimal dose4)
        {
            return new[] { dose1, dose2, dose3, dose4 }.Take(Count(interval)).ToArray();
        }

        public static decimal Total(string interval, decimal dose1, decimal dose2, decimal dose3, decimal dose4)
        {
            return InUse(interval, dose1, dose2, dose3, dose4).Sum();
        }

        /// <summary>
        /// For example "60 mg O.D." or "40 + 20 mg B.I.D.".
        /// </summary>
        public static string Describe(string interval, decimal dose1, decimal dose2, decimal dose3, decimal dose4)
        {
            var doses = InUse(interval, dose1, dose2, dose3, dose4).Select(Format);
            return $"{string.Join(" + ", doses)} mg {interval}".TrimEnd();
        }

        /// <summary>
        /// Dispense text built from a breakdown of each dose into units, for example
        /// "70 mg daily = 1 x 50 mg + 1 x 20 mg capsule(s)" or, for B.I.D.,
        /// "Dose 1: 40 mg = 2 x 20 mg capsule(s); Dose 2: 30 mg = ...".
        /// </summary>
        public static string DispenseString(string interval, decimal dose1, decimal dose2, decimal dose3, decimal dose4, Func<decimal, string> breakdown)
        {
            var doses = InUse(interval, dose1, dose2, dose3, dose4);

            if (doses.Length == 1)
            {
                return $"{Format(doses[0])} mg {Frequency(interval)} = {breakdown(doses[0])}";
            }

            return string.Join("; ", doses.Select((dose, i) => $"Dose {i + 1}: {Format(dose)} mg = {breakdown(dose)}"));
        }

        private static string Frequency(string interval)
        {
            switch (interval)
            {
                case OpioidScriptDoseIntervals.Q2Days: return "every 2 days";
                case OpioidScriptDoseIntervals.Q3Days: return "every 3 days";
                default: return "daily";
            }
        }

        /// <summary>
        /// Drops trailing zeros, so 60.00 gives "60" and 2.50 gives "2.5".
        /// </summary>
        public static string Format(decimal value) => value.ToString("0.##");
    }
}
