/*
 * Code-behind for a page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignCommentBasedScriptPage : ModalPage
    {
        public SignCommentBasedScriptPage()
        {
            // Builds the XAML-declared controls; anything touching them must run after this call.
            InitializeComponent();
        }
    }
}
