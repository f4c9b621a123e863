using System.Collections.Generic;

namespace SelleLio.Models
{
    public static class MethadoneDrugType
    {
        /// <summary>
        /// Kadian capsule strengths in mg, largest first.
        /// </summary>
        private static readonly int[] KadianCapsules = { 100, 50, 20, 10 };

        /// <summary>
        /// Makes up each dose from Kadian capsules, largest first, for example 70 mg is
        /// 1 x 50 mg + 1 x 20 mg. The caller checks first that every dose is a multiple of 10 mg.
        /// </summary>
        public static string GetKadianDispenseString(string interval, decimal dose1, decimal dose2, decimal dose3, decimal dose4)
        {
            return OpioidDoses.DispenseString(interval, dose1, dose2, dose3, dose4, KadianBreakdown);
        }

        private static string KadianBreakdown(decimal dose)
        {
            var parts = new List<string>();
            var left = dose;

            foreach (var strength in KadianCapsules)
            {
                var count = (int)(left / strength);
                if (count > 0)
                {
                    parts.Add($"{count} x {strength} mg");
                    left -= count * strength;
                }
            }

            return parts.Count == 0 ? "none" : string.Join(" + ", parts) + " capsule(s)";
        }
    }
}
