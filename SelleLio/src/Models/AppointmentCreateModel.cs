/*
 * Plain data holder for creating an appointment, tying patient, provider and clinic ids to a
 * scheduled time and duration. It performs no validation, so any id or duration reaches its
 * consumer unchecked.
 */
using System;

namespace SelleLio.Models
{
    public class AppointmentCreateModel
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public int ProviderId { get; set; }
        public int RoleId { get; set; }
        public int ClinicId { get; set; }
        public DateTime ScheduleDate { get; set; }
        public int Duration { get; set; }
        public int AppointmentTypeExtendedId { get; set; }
        public int AppointmentReasonId { get; set; }
        public int AppointmentResourceId { get; set; }
        public string Comments { get; set; }
        public bool IsWalkIn { get; set; }
    }
}
