/*
 * Subclasses the plugin's SegmentedControl without adding members or behaviour.
 */
using Xamarin.Forms;

namespace SelleLio.Custom
{
    public class CustomSegmentedControl : SegmentedControl.FormsPlugin.Abstractions.SegmentedControl
    {
        public CustomSegmentedControl()
        {
        }
    }
}
