/*
 * Abstract base for the data an opioid script cancellation starts from. It holds the script's
 * original dates, the cancel types offered, a proposed cancel date with earliest and latest
 * bounds, the carry and in-stock doses involved, the dose cancel choices and the chosen choice for
 * each dose kind. Nothing here checks that CancelDate lies within its bounds.
 */
using System;
using System.Collections.Generic;

namespace SelleLio.Models
{
    public abstract class CancelOpioidScriptPrefillModel
    {
        public DateTime OriginalStartDate { get; set; }
        public DateTime OriginalEndDate { get; set; }
        /// <summary>
        /// These lists have no initialisers, so they are null unless a payload or caller sets them.
        /// </summary>
        public List<CancelType> CancelTypes { get; set; }

        public DateTime CancelDate { get; set; }
        public DateTime EarliestCancelDate { get; set; }
        public DateTime LatestCancelDate { get; set; }

        public List<CarryDoseModel> CarryDoses { get; set; }
        public List<InStockDoseModel> InStockDoses { get; set; }
        public List<DoseCancelType> DoseCancelTypes { get; set; }

        public bool ShouldPromptToPrint{ get; set; }

        public int TotalCarryDoses { get; set; }

        /// <summary>
        /// Selected choices, presumably taken from DoseCancelTypes; nothing here enforces that.
        /// </summary>
        public DoseCancelType CarryCancelType { get; set; }
        public DoseCancelType InStockCancelType { get; set; }
    }

    public class CancelType
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    public class CarryDoseModel
    {
        public DateTime DoseDate { get; set; }
    }

    public class InStockDoseModel
    {
        public DateTime DoseDate { get; set; }
    }

    public class DoseCancelType
    {
        public DoseCancelTypeEnum Type { get; set; }
        public string Description { get; set; }
    }
}
