/*
 * Subclasses Grid without adding members, so it behaves as Grid.
 */
using Xamarin.Forms;

namespace SelleLio.Custom
{
    public class CustomGrid : Grid
    {
        public CustomGrid()
        {
        }
    }
}
