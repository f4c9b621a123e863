/*
 * Page code-behind that only loads its XAML-defined content.
 */
using SelleLio.Helpers;
using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class UpdatePage : ContentPage
    {
        public UpdatePage()
        {
            InitializeComponent();
        }
    }
}
