/*
 * Code-behind for a compiled XAML page deriving from ModalPage; it only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using SelleLio.Models;

namespace SelleLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuboxoneScriptPage : ModalPage {
        public SuboxoneScriptPage() {
            // Loads the compiled XAML; until this runs, the named controls stay null.
            InitializeComponent();
        }
    }
}
