/*
 * Code-behind for a modal page with compiled XAML, exposing its binding context as a typed view
 * model.
 */
using SelleLio.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmAutoDetectedMedsPage : ModalPage
    {
        public ConfirmAutoDetectedMedsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Yields null when BindingContext is unset or holds another type, since the as cast never
        /// throws.
        /// </summary>
        public ConfirmAutoDetectedMedsPageViewModel ViewModel => BindingContext as ConfirmAutoDetectedMedsPageViewModel;
    }
}
