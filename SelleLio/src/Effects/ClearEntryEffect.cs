using Xamarin.Forms;

namespace SelleLio.Effects
{
    /// <summary>
    /// Shows a clear button in the entry; the platform effect of the same name does the work.
    /// </summary>
    public class ClearEntryEffect : RoutingEffect
    {
        public ClearEntryEffect() : base("SelleLio.ClearEntryEffect")
        {
        }
    }
}
