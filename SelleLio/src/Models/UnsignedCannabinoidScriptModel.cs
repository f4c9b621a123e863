/*
 * A cannabinoid script in the signing queue, tagged Cannabinoid on construction so the sign page
 * is chosen by that type. Overview and Details are worked out from its fields for the queue row
 * and are left out when serialized.
 */
using System;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    public class UnsignedCannabinoidScriptModel : UnsignedScriptModel
    {
        public UnsignedCannabinoidScriptModel()
        {
            Type = ScriptDrugType.Cannabinoid;
        }

        /// <summary>
        /// Grams per day.
        /// </summary>
        public decimal DailyQuantity { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// The script's length as text, for example "30 days".
        /// </summary>
        public string FullDuration { get; set; }

        /// <summary>
        /// The format 0.## shows at most two decimals and drops trailing zeros: 1.50 shows as 1.5
        /// and 2.00 as 2.
        /// </summary>
        [JsonIgnore]
        public override string Overview => $"Cannabinoid {DailyQuantity:0.##} g daily, {FullDuration}";

        [JsonIgnore]
        public override string Details => $"{ScriptKey}: {StartDate:ddd MMM dd, yyyy} - {EndDate:ddd MMM dd, yyyy}";
    }
}
