/*
 * Subclasses ScrollView without adding members, so it behaves as ScrollView.
 */
using Xamarin.Forms;

namespace SelleLio.Custom
{
    public class CustomScrollView : ScrollView
    {
        public CustomScrollView()
        {
        }
    }
}
