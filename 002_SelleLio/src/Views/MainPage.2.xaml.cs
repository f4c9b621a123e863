using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using SelleLio.ViewModels.DataTemplates;
using SelleLio.ViewModels;
using SelleLio.Behaviours;
using Prism.Events;
using SelleLio.Events;
using SelleLio.Custom;
using SelleLio.Models;
using SegmentedControl.FormsPlugin.Abstractions;
using SelleLio.Classes;
using Xamarin.Auth;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using SelleLio.Services;

namespace SelleLio.Views
{
    public partial class MainPage : CustomTitlePage
    {
        public MainPage ()
		{  
			InitializeComponent();
            new LogoutBehaviourForToolbar(this, nameof(PatientsAtThisClinicViewModel), EventHandling.Bubble);
            new DataTemplateInfo(DtMethod.Xaml, typeof(PatientTemplate), typeof(PatientTemplateViewModel), 0,
                SetupPatientsListView);

            new DataTemplateInfo(DtMethod.Xaml, typeof(ScriptToSignTemplate), typeof(ScriptToSignTemplateViewModel), 0,
                SetupUnsignedScriptsListView);

            // Deferred to the main thread so the modal push happens after construction completes;
            // pushing a page from inside the constructor would run before this page is shown.
            Device.BeginInvokeOnMainThread(async() =>
            {
				var accounts = await this.GetSecureStorageAccountsAsync();

                // With no stored account the user cannot proceed, so the login page is pushed
                // modally over the app's root page rather than this page's own navigation stack.
                if (accounts.Count() == 0)
                {
					var page = new LoginPage();
                    await App.Instance.MainPage.Navigation.PushModalAsync(page);
                }
            });

            MessagingCenter.Subscribe<PatientsAtThisClinicViewModel>(this, Constants.Message.EmptyPatientList, (s) =>
            {
                // The list is emptied first so stale results never stay visible, whichever branch
                // runs next.
                this.patientsListView.Shared_SetListViewSource(null, null);

                // A null sender yields an empty name, which falls through to the alert branch.
                var patientName = ((PatientsAtThisClinicViewModel)s==null)? "" : ((PatientsAtThisClinicViewModel)s).PatientName;
                // A non-empty name means a named search found nothing: the search is cleared and a
                // marker shown instead of an alert.
                if (!String.IsNullOrEmpty(patientName))
                {
                    MessagingCenter.Send<MainPage>(this, Constants.Message.ClearSearch);

                    this.patientActive.IsVisible = true;
                }
                else
                    DisplayAlertToUser(Constants.Message.EmptyPatientList);
            });


			// viewSwitch and viewSwitch2 each get the same two labels in the same order, so
			// segment 0 is the patient list and segment 1 is today's appointments on both.
			this.viewSwitch.SegmentedControlOptions = new List<string>() { "Patients", "Today's Appointments" };
            this.viewSwitch2.ItemEntries = new List<SegmentedControl.FormsPlugin.Abstractions.SegmentedControlOption>()
            {
                new SegmentedControlOption(){ Text="Patients" },
                new SegmentedControlOption(){ Text="Today's Appointments" }
            };
            // Kept equal to the number of labels above; changing one without the other leaves the
            // segments and labels out of step.
            this.viewSwitch.NumberOfSegments = 2;
            this.viewSwitch2.NumberOfSegments = 2;
        }

        // Row showing a record's name, an alert marker and a navigation arrow.
        private static object CreateRecordCellWithArrow()
        {
            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // Binds to NameAndRecordId on the row's binding context; a context without that
            // property shows an empty label.
            nameLabel.SetBinding(Label.TextProperty, "NameAndRecordId");

            var alertLabel = new Label
            {
                Text = "! ",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(237, 3, 3)
            };
            alertLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowAlertSymbol");

            var arrowLabel = new Label
            {
                Text = "> ",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Silver,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The arrow is hidden per row through ShowArrow, leaving the name and alert marker in
            // place.
            arrowLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowArrow");

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 5, 5, 5),
                Children = { nameLabel, alertLabel, arrowLabel }
            };

            return new ViewCell { View = new ContentView { Content = row } };
        }

        // Row showing a record's name and an alert marker.
        private static object CreateRecordCell()
        {
            var nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "NameAndRecordId");

            var alertLabel = new Label
            {
                Text = "! ",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(237, 3, 3)
            };
            alertLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowAlertSymbol");

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 5, 5, 5),
                Children = { nameLabel, alertLabel }
            };

            return new ViewCell { View = new ContentView { Content = row } };
        }
    }
}
