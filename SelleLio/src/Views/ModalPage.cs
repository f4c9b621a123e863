using Xamarin.Forms;

namespace SelleLio.Views
{
    /// <summary>
    /// Base of the pages shown modally, each inside its own navigation page.
    /// </summary>
    public class ModalPage : ContentPage
    {
        /// <summary>
        /// Whether the page opens its own modal flow rather than being pushed inside one.
        /// </summary>
        protected virtual bool IsFirstPage => false;
    }
}
