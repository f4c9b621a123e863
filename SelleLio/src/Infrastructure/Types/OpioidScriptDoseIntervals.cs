/*
 * Holds one shared set of dose-interval labels for opioid scripts. The general list has the four
 * daily frequencies. The Suboxone list has those same four in the same order, then adds
 * every-two-days and every-three-days. The private constructor builds both lists exactly once,
 * when the static instance is initialised. Callers reach them through Instance as
 * IEnumerable<string> sequences.
 */
using System.Collections.Generic;

namespace SelleLio.Infrastructure.Types
{
    public sealed class OpioidScriptDoseIntervals
    {
        private readonly List<string> _intervalList;
        private readonly List<string> _suboxoneIntervalList;

        private static readonly OpioidScriptDoseIntervals instance = new OpioidScriptDoseIntervals();
        public static OpioidScriptDoseIntervals Instance => instance;

        public IEnumerable<string> Intervals => _intervalList;
        public IEnumerable<string> SuboxoneIntervals => _suboxoneIntervalList;

        public const string OD = "O.D.";
        public const string BID = "B.I.D.";
        public const string TID = "T.I.D.";
        public const string QID = "Q.I.D.";
        public const string Q2Days = "q 2 days";
        public const string Q3Days = "q 3 days";

        /// <summary>
        /// Because the constructor is private, the static field initialiser is the only place an
        /// instance is made, so every caller shares the same two lists.
        /// </summary>
        private OpioidScriptDoseIntervals()
        {
            _intervalList = new List<string>
            {
                OD,
                BID,
                TID,
                QID
            };

            _suboxoneIntervalList = new List<string>
            {
                OD,
                BID,
                TID,
                QID,
                Q2Days,
                Q3Days
            };
        }
    }
}
