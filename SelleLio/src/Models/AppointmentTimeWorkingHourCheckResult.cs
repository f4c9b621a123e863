/*
 * Outcomes of checking an appointment time against user or clinic working hours.
 */
namespace SelleLio.Models
{
    public enum AppointmentTimeWorkingHourCheckResult
    {
        NonWorkingHours,
        NonWorkingHoursExplicitlySetForUser,
        WorkingHoursForUser,
        WorkingHoursForClinic
    }
}
