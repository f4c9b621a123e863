/*
 * Settings screen whose content comes from its XAML, loaded by InitializeComponent; the
 * code-behind adds no logic.
 */
using SelleLio.Custom;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SelleLio.Views
{
	public partial class SettingsPage : ContentPage
	{
		public SettingsPage()
		{
			InitializeComponent();
		}
	}
}
