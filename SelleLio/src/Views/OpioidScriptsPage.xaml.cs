/*
 * Code-behind for a list page: a tapped ListView item is passed as a ScriptModel to the view
 * model's show command, then the row is deselected.
 */
namespace SelleLio.Views
{
    using SelleLio.Models;
    using SelleLio.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class OpioidScriptsPage : ContentPage
    {
        public OpioidScriptsPage()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Null unless BindingContext is an OpioidScriptsPageViewModel, so the context must be set
    /// before any tap.
    /// </summary>
    public OpioidScriptsPageViewModel ViewModel => this.BindingContext as OpioidScriptsPageViewModel;

    private void OnScriptTapped(object sender, ItemTappedEventArgs args)
    {
      //Assign script
      var script = args.Item as ScriptModel;
      //Show script
      if (this.ViewModel.ShowScriptCommand.CanExecute(script))
        this.ViewModel.ShowScriptCommand.Execute(script);
      //Deselect script
      ((ListView) sender).SelectedItem = null;
    }
    }
}
