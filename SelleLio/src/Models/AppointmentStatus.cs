/*
 * Appointment states, with Unknown as the zero and default value.
 */
namespace SelleLio.Models
{
    public enum AppointmentStatus
    {
        Unknown,
        Scheduled,
        Cancelled,
        Waiting,
        WithStaff,
        WithProvider,
        CheckedOut,
        Missed
    }
}
