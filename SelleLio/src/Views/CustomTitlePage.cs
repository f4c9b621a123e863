/*
 * A Xamarin.Forms content page that carries a settable title view.
 */
using Xamarin.Forms;

namespace SelleLio.Views
{
    public class CustomTitlePage : ContentPage
    {
        /// <summary>
        /// A plain auto-property, so setting it raises no change notification.
        /// </summary>
        public View TitleView { get; set; }

        public CustomTitlePage()
        {
        }
    }
}
