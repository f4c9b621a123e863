using SelleLio.Models;
using SelleLio.Shared;
using SelleLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MethadoneScriptPage : ModalPage
    {
        /// <summary>
        /// Has no code of its own; the binding context comes from Prism's AutowireViewModel in the
        /// XAML.
        /// </summary>
        public MethadoneScriptPage()
        {
            // Must run before the page is used so the compiled XAML builds its controls.
            InitializeComponent();
        }
    }
}
