/*
 * Links a user to a clinic; nullable IsPrimary allows an unknown value.
 */
namespace SelleLio.Models
{
    public class UserClinicModel
    {
        public int ClinicId { get; set; }
        public int UserId { get; set; }
        public string ClinicName { get; set; }
        public bool? IsPrimary { get; set; }
    }
}
