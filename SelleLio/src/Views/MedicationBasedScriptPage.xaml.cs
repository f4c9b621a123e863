/*
 * Defines a modal page whose constructor only builds its markup-declared components.
 */
namespace SelleLio.Views
{
    public partial class MedicationBasedScriptPage : global::SelleLio.Views.ModalPage
    {
        public MedicationBasedScriptPage()
        {
            InitializeComponent();
        }
    }
}
