/*
 * Modal page that hands each tapped list row to its view model's quick-text command.
 */
using Xamarin.Forms;

using SelleLio.ViewModels;
using SelleLio.Models;

namespace SelleLio.Views
{
    public partial class QuickTextPage : ModalPage
    {
        public QuickTextPage()
        {
            InitializeComponent();
        }

        public QuickTextPageViewModel ViewModel
        {
            // Null when the binding context is not a QuickTextPageViewModel.
            get { return BindingContext as QuickTextPageViewModel; }
        }

        /// <summary>
        /// After each tap the list selection is reset, so the row does not stay highlighted.
        /// </summary>
        void OnQuickTextTapped(object sender, ItemTappedEventArgs args)
        {
            var quickText = args.Item as QuickTextModel;

            // The command's CanExecute decides whether this item, possibly null, is run.
            if (ViewModel.DoQuickTextCommand.CanExecute(quickText))
                ViewModel.DoQuickTextCommand.Execute(quickText);

            ((ListView)sender).SelectedItem = null;
        }
    }
}
