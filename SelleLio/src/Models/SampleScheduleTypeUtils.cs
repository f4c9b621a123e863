/*
 * Maps stored sample schedule values to a SampleScheduleType. The urineDays code is checked first,
 * and only for the code "RC" do the random number, letter and colour id decide between the keyed
 * types.
 */
namespace SelleLio.Models
{
    public static class SampleScheduleTypeUtils
    {
        public static SampleScheduleType ConvertSampleScheduleInfoToScheduleType(
            string urineDays, string randomNumber, string randomLetter, int randomColourId)
        {
            if (string.IsNullOrWhiteSpace(urineDays))
            {
                return SampleScheduleType.None;
            }

            // Any non-blank code other than RF, RR or RC, such as a string of weekday digits, is
            // treated as a fixed schedule.
            switch (urineDays)
            {
                case "RF":
                    return SampleScheduleType.RandomFlexible;
                case "RR":
                    return SampleScheduleType.RecurringReminder;
                case "RC":
                    // Colour keying needs the number and letter both empty and a non-zero colour
                    // id. Anything else falls through to the checks below.
                    if (string.IsNullOrEmpty(randomNumber) && string.IsNullOrEmpty(randomLetter) && randomColourId != 0)
                    {
                        return SampleScheduleType.RandomKeyedColor;
                    }
                    break;
                default:
                    return SampleScheduleType.Fixed;
            }

            // Only a letter, with no number and no colour, gives letter keying. Every other
            // remaining combination, including all three empty, gives number keying.
            if (string.IsNullOrEmpty(randomNumber) && !string.IsNullOrEmpty(randomLetter) && randomColourId == 0)
            {
                return SampleScheduleType.RandomKeyedLetter;
            }

            return SampleScheduleType.RandomKeyedNumber;
        }
    }
}
