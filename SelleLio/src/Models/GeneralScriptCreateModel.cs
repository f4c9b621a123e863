/*
 * Adds a pharmacy id and a list of detected medication ids, empty by default, to the base script
 * creation data.
 */
using System.Collections.Generic;

namespace SelleLio.Models
{
    public class GeneralScriptCreateModel : ScriptCreateModel
    {
        public int PharmacyId { get; set; }
        public List<int> DetectedMedications { get; set; } = new List<int>();
    }
}
