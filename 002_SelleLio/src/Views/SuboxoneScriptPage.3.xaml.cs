using SelleLio.Config;
using SelleLio.Helpers;
using Prism.Mvvm;
using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class SuboxoneScriptPage : ModalPage
    {
    }
}
