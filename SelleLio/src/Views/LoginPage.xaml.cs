using SelleLio.Effects;
using SelleLio.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	public partial class LoginPage : ContentPage
	{
		/// <summary>
		/// Null until Prism's ViewModelLocator sets the binding context during InitializeComponent;
		/// the cast yields null for any other context type.
		/// </summary>
		public LoginPageViewModel ViewModel => BindingContext as LoginPageViewModel;

		public LoginPage()
		{
			InitializeComponent();

			txtUserName.Keyboard = Keyboard.Create(KeyboardFlags.None);
			txtUserName.ReturnType = ReturnType.Next;
			txtUserName.ReturnCommand = new Command(() => txtPassword.Focus());

			txtPassword.ReturnType = ReturnType.Go;
			// Runs after InitializeComponent because ViewModel is only autowired then.
			txtPassword.ReturnCommand = ViewModel.LoginCommand;
		}
	}
}
