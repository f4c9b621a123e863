/*
 * Code-behind for a modal page that passes each tapped list item to the view model's quick-med
 * selection command, then clears the list's selection.
 */
using SelleLio.Models;
using SelleLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class QuickMedsPage : ModalPage
	{
		public QuickMedsPage ()
		{
			InitializeComponent ();
		}

		public QuickMedsPageViewModel ViewModel => BindingContext as QuickMedsPageViewModel;

		public void OnMedTapped(object sender, ItemTappedEventArgs args)
		{
			var qm = args.Item as QuickMedModel;

			// Execute runs only when the command accepts this item.
			if (ViewModel.SelectQuickMedCommand.CanExecute (qm)) 
			{
				ViewModel.SelectQuickMedCommand.Execute (qm);
			}

			// De-select item
			((ListView)sender).SelectedItem = null;
		}
	}
}
