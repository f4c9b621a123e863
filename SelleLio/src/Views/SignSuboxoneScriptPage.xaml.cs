/*
 * Code-behind for a modal Xamarin.Forms page defined by its XAML.
 */
using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class SignSuboxoneScriptPage : ModalPage
    {
        public SignSuboxoneScriptPage()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
