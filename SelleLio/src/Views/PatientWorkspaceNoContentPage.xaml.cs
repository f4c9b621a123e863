/*
 * Code-behind for a Xamarin.Forms content page; its constructor only builds the layout its XAML
 * declares.
 */
using SelleLio.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    public partial class PatientWorkspaceNoContentPage : ContentPage
    {
        public PatientWorkspaceNoContentPage()
        {
            InitializeComponent ();
        }
    }
}
