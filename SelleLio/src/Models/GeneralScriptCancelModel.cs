/*
 * Cancels a general script. It holds an optional overall date plus one entry per medication, and
 * each entry carries its own id, date and cancel type id.
 */
using System;
using System.Collections.Generic;

namespace SelleLio.Models
{
    public class GeneralScriptCancelModel
    {
        public DateTime? CancelDate { get; set; }
        /// <summary>
        /// Initialised empty, so an omitted list deserialises to no entries rather than null.
        /// </summary>
        public List<GeneralScriptMedicationCancelModel> MedicationCancellations { get; set; } = new List<GeneralScriptMedicationCancelModel>();
    }

    public class GeneralScriptMedicationCancelModel
    {
        public int Id { get; set; }
        public DateTime CancelDate { get; set; }
        public int CancelTypeId { get; set; }
    }
}
