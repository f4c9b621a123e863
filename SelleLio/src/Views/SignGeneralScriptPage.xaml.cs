/*
 * Code-behind that builds this ModalPage subclass from its XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignGeneralScriptPage : ModalPage
    {
        public SignGeneralScriptPage()
        {
            // Creates the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
