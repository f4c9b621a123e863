/*
 * Sample schedule kinds, numbered implicitly from None at 0 to RecurringReminder at 6.
 */
namespace SelleLio.Models
{
    public enum SampleScheduleType
    {
        None,
        Fixed,
        RandomFlexible,
        RandomKeyedColor,
        RandomKeyedNumber,
        RandomKeyedLetter,
        RecurringReminder
    }
}
