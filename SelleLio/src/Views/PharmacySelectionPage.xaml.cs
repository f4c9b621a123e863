/*
 * Forwards search-box edits and list taps from a modal page to commands on its view model, which
 * must already be the BindingContext.
 */
using SelleLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PharmacySelectionPage : ModalPage
	{
		public PharmacySelectionPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs a search with the full new text on every edit, not just on submit.
		/// </summary>
		private void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			(this.BindingContext as PharmacySelectionPageViewModel).SearchPharmacyCommand.Execute(e.NewTextValue);
		}

        /// <summary>
        /// A tapped item that is not a ScriptPharmacyModel reaches the command as null.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
			(this.BindingContext as PharmacySelectionPageViewModel).SelectPharmacyCommand.Execute(e.Item as Models.ScriptPharmacyModel);
		}
    }
}
