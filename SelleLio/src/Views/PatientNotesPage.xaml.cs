/*
 * Code-behind for a notes list page that passes each tapped note to the bound view model's show
 * command.
 */
using SelleLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientNotesPage : ContentPage
    {
        public PatientNotesPage()
        {
            InitializeComponent();
            
        }

public ViewModels.PatientNotesPageViewModel ViewModel
        {
            // Yields null when the binding context is another type.
            get => BindingContext as ViewModels.PatientNotesPageViewModel;
        }

        void OnNoteTapped(object sender, ItemTappedEventArgs args)
        {
            var note = args.Item as NoteModel;          
            // The note is null if the tapped item isn't a NoteModel; the command runs only when
            // CanExecute accepts it.
            if (ViewModel.ShowNoteCommand.CanExecute(note)) ViewModel.ShowNoteCommand.Execute(note);
            ((ListView)sender).SelectedItem = null;
        }


    }
}
