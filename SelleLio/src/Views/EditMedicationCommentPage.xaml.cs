/*
 * Code-behind for a ModalPage subclass whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class EditMedicationCommentPage : ModalPage
    {
        public EditMedicationCommentPage()
        {
            InitializeComponent();
        }
    }
}
