/*
 * Code-behind for a modal page that enables or disables its editor according to the bound view
 * model's IsEditable value.
 */
using SelleLio.ViewModels;
using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class CreateGeneralScriptPage : ModalPage
    {
        /// <summary>
        /// Yields null when BindingContext is unset or of another type, because the "as" cast does
        /// not throw.
        /// </summary>
        public CreateGeneralScriptPageViewModel ViewModel => BindingContext as CreateGeneralScriptPageViewModel;

        public CreateGeneralScriptPage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the editor field; the path resolves
            // against whatever BindingContext is set later.
            editor.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");
        }
    }
}
