/*
 * Code-behind for a XAML page compiled at build time; it adds no behaviour beyond building its
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelleLio.Custom;
using SelleLio.ViewModels;
using SelleLio.ViewModels.Converters; // For InverseBooleanConverter

namespace SelleLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignMethadoneScriptPage : ModalPage
	{
		public SignMethadoneScriptPage ()
		{
			// Builds the controls declared in the XAML, so it must run before any of them are
			// accessed.
			InitializeComponent ();
		}
	}
}
