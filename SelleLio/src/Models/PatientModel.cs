/*
 * Holds a patient as it comes back from a search, together with the search filter and the paged
 * result wrapper. The JSON field PatientId maps to Id. The display properties are derived from
 * fields and ignored by the JSON serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SelleLio.Helpers;

namespace SelleLio.Models
{
    public class PatientModel
    {
        [JsonProperty("PatientId")]
        public int Id { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Gender { get; set; }
        public int ClinicId { get; set; }
        public int ProviderId { get; set; }
        public DateTime BirthDate { get; set; }
        public string RecordId { get; set; }        
        public string HealthCard { get; set; }
        public string HealthCardVersion { get; set; }
        public bool ShowAlertSymbol { get; set; }
        public string PhoneMobile { get; set; }
        public bool IsActive { get; set; }

        [JsonIgnore]
        public bool ShowArrow => Id > 0;

        [JsonIgnore]
        public string NameAndRecordId => this.FullName + (this.RecordId != null ? "    (" + this.RecordId + ")" : "");

        /// <summary>
        /// The patient line of an unsigned script's row.
        /// </summary>
        [JsonIgnore]
        public string Details => NameAndRecordId;
    }

    public class PatientSearchFilter
    {
        public PatientSearchFilterTypes FilterType { get; set; }
        public string FilterDisplayName { get; set; }
        /// <summary>
        /// FilterValue is a public field, not a property, and it starts as an empty string.
        /// </summary>
        public string FilterValue = string.Empty;
    }

    public class PatientSearchResult
    {
        //List of Patients
        public List<PatientModel> ListOfPatients;

        //The Total Count of Patient which matches the SearchCriteria
        public int PatientCount;

        //The Actual Patient ROW Number from, to
        public int PatientRowNumberFrom;
        public int PatientRowNumberTo;

        //Sort Column and Order
        public string SortColumn;
        public bool SortOrderAscending;
    }
}
