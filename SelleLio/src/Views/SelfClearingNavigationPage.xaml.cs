/*
 * Navigation page that tells Prism, through INavigationPageOptions, to clear its stack on
 * navigation, and colors its background from a dynamic resource and, on iOS only, its bar text.
 */
using ContentPage = Xamarin.Forms.ContentPage;
using NavigationPage = Xamarin.Forms.NavigationPage;
using TabbedPage = Xamarin.Forms.TabbedPage;
using DependencyService = Xamarin.Forms.DependencyService;
using Device = Xamarin.Forms.Device;
using Prism.Mvvm;
using Prism.Navigation;

namespace SelleLio.Views
{
	public partial class SelfClearingNavigationPage : NavigationPage, INavigationPageOptions
	{
		public bool ClearNavigationStackOnNavigation => true;

		public SelfClearingNavigationPage()
		{
			InitializeComponent();

			// Being dynamic, these colors follow later changes to the named resource keys instead
			// of being read once.
			NavigationPage.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
			if (Device.RuntimePlatform == Device.iOS)
			{
				NavigationPage.SetDynamicResource(BarTextColorProperty, "BlueColor");
			}
		}
	}
}
