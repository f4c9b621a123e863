/*
 * Code-behind for a Xamarin.Forms page that passes each tapped list item to the view model's
 * show-script command, then clears the list selection.
 */
using SelleLio.Models;
using SelleLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralScriptsPage : ContentPage
    {
        public GeneralScriptsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must hold this view model type before any tap arrives.
        /// </summary>
        public GeneralScriptsPageViewModel ViewModel => BindingContext as GeneralScriptsPageViewModel;

        void OnScriptTapped(object sender, ItemTappedEventArgs args)
        {
            // An item that is not a ScriptModel becomes null and still reaches CanExecute.
            var generalscript = args.Item as ScriptModel;
            if (ViewModel.ShowScriptCommand.CanExecute(generalscript))
                ViewModel.ShowScriptCommand.Execute(generalscript);

            //reset the list view selected item
            ((ListView)sender).SelectedItem = null;
        }
    }
}
