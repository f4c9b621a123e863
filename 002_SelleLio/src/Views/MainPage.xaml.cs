namespace SelleLio.Views
{

	using SelleLio.Common;
	using SelleLio.Custom;
	using SelleLio.Models;

	using SegmentedControl.FormsPlugin.Abstractions;
	using ValueChangedEventArgs = SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs;

	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class MainPage : CustomTitlePage
	{
		public ViewModels.MainPageViewModel ViewModel => BindingContext as ViewModels.MainPageViewModel;

		public MainPage()
		{
			InitializeComponent();


			// Tablets and desktops use viewSwitch2 and phones use viewSwitch, so only the control
			// for the current idiom raises ViewSwitch_ValueChanged, and the handler reads that
			// same control.
			if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
			{
				viewSwitch2.ValueChanged += ViewSwitch_ValueChanged;
			}
			else
			{
				viewSwitch.ValueChanged += ViewSwitch_ValueChanged;
			}

			// Pressing the keyboard's search key runs the same patient search command.
			nameEntry.ReturnType = ReturnType.Search;
			nameEntry.ReturnCommand = ViewModel.SearchPatientCommand;
			SetSegmentedControlStyle();
		}

		private void ViewSwitch_ValueChanged(object sender, System.EventArgs e)
		{
			int controlIndex;

			if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
			{
				controlIndex = viewSwitch2.SelectedSegment;
			}
			else
			{
				controlIndex = viewSwitch.SelectedSegment;
			}

			// Each known index shows exactly one of the three lists. Any other index leaves
			// visibility as it was.
			switch (controlIndex)
			{
				case 0:  // Patients
					appointmentsListView.IsVisible = false;
					patientsListView.IsVisible = true;
					unsignedScriptsListView.IsVisible = false;
					break;
				case 1:  // Appointments
					patientsListView.IsVisible = false;
					appointmentsListView.IsVisible = true;
					unsignedScriptsListView.IsVisible = false;
					break;
				case 2:  // Scripts
					patientsListView.IsVisible = false;
					appointmentsListView.IsVisible = false;
					unsignedScriptsListView.IsVisible = true;
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// The command runs only if CanExecute accepts the item, which is null when the tapped item
		/// is not a PatientModel. Selection is cleared afterwards, so the row does not stay
		/// highlighted.
		/// </summary>
		public void OnPatientTapped(object sender, ItemTappedEventArgs args)
		{
			var p = args.Item as PatientModel;

			if (ViewModel.ShowPatientCommand.CanExecute(p))
			{
				ViewModel.ShowPatientCommand.Execute(p);
			}

			(sender as ListView).SelectedItem = null;
		}

		void OnAppointmentTapped(object sender, ItemTappedEventArgs args)
		{
			var item = args.Item as AppointmentModel;

			if (ViewModel.ShowAppointmentPatientCommand.CanExecute(item))
			{
				ViewModel.ShowAppointmentPatientCommand.Execute(item);
			}

			(sender as ListView).SelectedItem = null;
		}

		void OnScriptTapped(object sender, ItemTappedEventArgs args)
		{
			var item = args.Item as UnsignedScriptModel;

			if (ViewModel.ShowScriptCommand.CanExecute(item))
			{
				ViewModel.ShowScriptCommand.Execute(item);
			}

			(sender as ListView).SelectedItem = null;
		}



		/// <summary>
		/// ApplyPermissions is reassigned on every binding context change, so it always acts on the
		/// current view model's user.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (ViewModel != null)
			{
				// The handler keeps only the shown segment at position 1, the appointments
				// segment, and removes it only when the user lacks the right to view appointments.
				// It always returns true.
				ViewModel.ApplyPermissions = () =>
				{
					if (!ViewModel.User.Permissions.CanViewPatientAppointments)
					{
						if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
						{   // hide Appointent SegmentedControl option
							viewSwitch2.Children.RemoveAt(1);
						}
						else if (Device.Idiom == TargetIdiom.Phone)
						{
							viewSwitch.Children.RemoveAt(1);
						}
					}
					return true;
				};
			}
		}

		void SetSegmentedControlStyle()
		{
			// Each call gives a light theme color and then a dark theme color. Android and iOS get
			// different pairs, and other platforms keep the control defaults.
			if (Device.RuntimePlatform == Device.Android)
			{
				viewSwitch.SetAppThemeColor(SegmentedControl.TintColorProperty, Color.FromHex("#efefef"), Color.FromHex("#161616"));
				viewSwitch.SetAppThemeColor(SegmentedControl.SelectedTextColorProperty, Color.FromHex("#0c126c"), Color.FromHex("#efefef"));
				viewSwitch.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#0c126c"), Color.FromHex("#96BCE3")); // selected background

				viewSwitch2.SetAppThemeColor(SegmentedControl.TintColorProperty, Color.FromHex("#efefef"), Color.FromHex("#161616"));
				viewSwitch2.SetAppThemeColor(SegmentedControl.SelectedTextColorProperty, Color.FromHex("#0c126c"), Color.FromHex("#efefef"));
				viewSwitch2.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#0c126c"), Color.FromHex("#96BCE3")); // selected background
			}
			else if (Device.RuntimePlatform == Device.iOS)
			{
				viewSwitch.SetAppThemeColor(SegmentedControl.TintColorProperty, Color.FromHex("#0c126c"), Color.FromHex("#96BCE3"));
				viewSwitch.SetAppThemeColor(SegmentedControl.SelectedTextColorProperty, Color.FromHex("#efefef"), Color.FromHex("#161616"));

				viewSwitch2.SetAppThemeColor(SegmentedControl.TintColorProperty, Color.FromHex("#0c126c"), Color.FromHex("#96BCE3"));
				viewSwitch2.SetAppThemeColor(SegmentedControl.SelectedTextColorProperty, Color.FromHex("#efefef"), Color.FromHex("#161616"));
			}
		}

		
	}
}
