using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SelleLio.Views
{
    public partial class HTMLNotePage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelleLio.Views.HTMLNotePage"/> class.
        /// </summary>
        public HTMLNotePage()
        {
            // Loads the XAML and autowires the view model; touch controls only afterwards.
            InitializeComponent();
        }
    }
}
