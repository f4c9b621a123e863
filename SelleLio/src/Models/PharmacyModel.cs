/*
 * Holds a pharmacy record. Its JSON names PharmacyId and PharmacyName map to Id and Name, and it
 * carries audit fields for who created and last changed it, and when.
 */
using System;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    public class PharmacyModel
    {
        [JsonProperty("PharmacyId")]
        public int Id { get; set; }

        [JsonProperty("PharmacyName")]
        public string Name { get; set; }

        public string Address { get; set; }

        public string CityName { get; set; }

        public string Province { get; set; }

        public string PostalCode { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public bool Active { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
