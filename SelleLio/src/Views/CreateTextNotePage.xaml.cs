/*
 * Once its binding context is a CreateTextNotePageViewModel, the page hands that view model a
 * callback that puts text into the note editor.
 */
using SelleLio.ViewModels;
using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class CreateTextNotePage : ContentPage
    {
        public CreateTextNotePage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type, or null, leaves InsertQuickText unset.
            if (BindingContext is CreateTextNotePageViewModel viewModel)
            {
                // Quick text goes in at the editor's cursor.
                viewModel.InsertQuickText = text =>
                {
                    noteEditor.InsertText(text);
                    // Reports success once InsertText has returned.
                    return true;
                };
            }
        }
    }
}
