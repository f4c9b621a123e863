/*
 * Empty bindable view model with no state or commands of its own.
 */
using Prism.Mvvm;

namespace SelleLio.ViewModels
{
    public class SelfClearingNavigationPageViewModel : BindableBase
    {
        public SelfClearingNavigationPageViewModel()
        {
        }
    }
}
