using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    public partial class MethadoneScriptPage : ModalPage
    {
        public MethadoneScriptPage()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
