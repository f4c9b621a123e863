using System;

namespace SelleLio.Models
{
    /// <summary>
    /// One dated monitor day of a multi-pharmacy opioid script, with its status text.
    /// </summary>
    public class ExplicitMonitorDayModel
    {
        public DateTime Date { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// The detail pages show each item as plain text, for example "Mon Jan 08, 2024 Monitored".
        /// </summary>
        public override string ToString() => $"{Date:ddd MMM dd, yyyy} {Status}".TrimEnd();
    }
}
