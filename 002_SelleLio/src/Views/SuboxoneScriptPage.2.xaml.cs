using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuboxoneScriptPage : ModalPage
    {
        /// <summary>
        /// Code-behind only loads XAML; Prism autowires the view model.
        /// </summary>
        public SuboxoneScriptPage()
        {
            InitializeComponent();
        }
    }
}
