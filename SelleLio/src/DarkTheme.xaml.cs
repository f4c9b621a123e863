/*
 * Resource dictionary whose entries are defined in its paired XAML markup, compiled ahead of time
 * and loaded when the constructor calls InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace SelleLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
