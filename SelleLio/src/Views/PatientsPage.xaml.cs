/*
 * Code-behind for a Xamarin.Forms master-detail page; its constructor only builds the layout
 * declared in XAML.
 */
using SelleLio.ViewModels;
using SelleLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    public partial class PatientsPage : MasterDetailPage
    {
        public PatientsPage()
        {
            InitializeComponent();
        }
    }
}
