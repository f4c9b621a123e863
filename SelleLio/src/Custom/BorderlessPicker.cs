using Xamarin.Forms;

namespace SelleLio.Custom
{
    /// <summary>
    /// This adds no members and behaves exactly like the base Picker.
    /// </summary>
    public class BorderlessPicker : Picker
    {
    }
}
