/*
 * Code-behind for a page derived from ModalPage, whose XAML layout is compiled at build time.
 */
using SelleLio.Custom;
using SelleLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAppointmentPage : ModalPage
    {
        public CreateAppointmentPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
