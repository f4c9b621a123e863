/*
 * Code-behind for a ModalPage whose layout is declared in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignCannabinoidScriptPage : ModalPage
    {
		public SignCannabinoidScriptPage ()
		{
			// Builds the XAML-declared elements; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
