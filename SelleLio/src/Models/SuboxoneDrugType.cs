using System.Collections.Generic;

namespace SelleLio.Models
{
    public static class SuboxoneDrugType
    {
        /// <summary>
        /// Makes up each dose from 8 mg and 2 mg tablets, with any rest as a quarter, half or
        /// three quarters of a 2 mg tablet; for example 10.5 mg is 1 x 8 mg + 1 x 2 mg + 1/4 of a
        /// 2 mg. The caller checks first that every dose is a multiple of 0.5 mg.
        /// </summary>
        public static string GetDispenseString(string interval, decimal dose1, decimal dose2, decimal dose3, decimal dose4)
        {
            return OpioidDoses.DispenseString(interval, dose1, dose2, dose3, dose4, TabletBreakdown);
        }

        private static string TabletBreakdown(decimal dose)
        {
            var parts = new List<string>();

            var eights = (int)(dose / 8);
            var twos = (int)((dose - eights * 8) / 2);
            var rest = dose - eights * 8 - twos * 2;

            if (eights > 0)
            {
                parts.Add($"{eights} x 8 mg");
            }

            if (twos > 0)
            {
                parts.Add($"{twos} x 2 mg");
            }

            if (rest > 0)
            {
                var quarters = (int)(rest / 0.5M);
                parts.Add((quarters == 1 ? "1/4" : quarters == 2 ? "1/2" : "3/4") + " of a 2 mg");
            }

            return parts.Count == 0 ? "none" : string.Join(" + ", parts) + " tablet(s)";
        }
    }
}
