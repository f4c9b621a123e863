/*
 * Code-behind for a page derived from ModalPage; its constructor only loads the XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelMethadoneScriptPage : ModalPage
    {
        public CancelMethadoneScriptPage()
        {
            // Builds the XAML-declared controls, which do not exist before this call.
            InitializeComponent();
        }
    }
}
