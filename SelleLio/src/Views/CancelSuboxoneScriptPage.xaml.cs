/*
 * Modal page whose layout is defined in XAML and compiled at build time.
 */
using SelleLio.ViewModels;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelSuboxoneScriptPage : ModalPage
    {
        public CancelSuboxoneScriptPage()
        {
            // Builds the XAML-declared controls, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
