using Xamarin.Forms;

namespace SelleLio.Effects
{
    /// <summary>
    /// Underlines a label where the platform has an effect for it; Android has none.
    /// </summary>
    public class UnderlineEffect : RoutingEffect
    {
        public UnderlineEffect() : base("SelleLio.UnderlineEffect")
        {
        }
    }
}
