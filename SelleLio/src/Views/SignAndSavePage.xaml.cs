/*
 * Code-behind for a compiled-XAML page extending SignaturePage, whose constructor only loads its
 * XAML.
 */
using SelleLio.Custom;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignAndSavePage : SignaturePage
    {
        public SignAndSavePage()
        {
            // Creates the XAML-declared controls, which are null until this call runs.
            InitializeComponent();
        }
    }
}
