/*
 * Colour choices for a sample schedule, numbered implicitly from Black at 0.
 */
namespace SelleLio.Models
{
    public enum SampleScheduleColor
    {
        Black,
        Blue,
        Green,
        Orange,
        Purple,
        Red,
        White,
        Yellow,
        Aqua,
        Rose,
        Plum
    }
}
