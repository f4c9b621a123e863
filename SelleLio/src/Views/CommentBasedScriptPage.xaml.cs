/*
 * Modal page whose layout is defined in its XAML, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentBasedScriptPage : ModalPage
    {
        public CommentBasedScriptPage()
        {
            // Builds the controls declared in XAML; they are unset before this call.
            InitializeComponent();
        }
    }
}
