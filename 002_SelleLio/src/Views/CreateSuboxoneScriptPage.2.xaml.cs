using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelleLio.ViewModels;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSuboxoneScriptPage : ModalPage
    {
    }
}
