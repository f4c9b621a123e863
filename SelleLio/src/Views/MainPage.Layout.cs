/*
 * Builds the main search page in code, with value converters, a title bar, and three stacked
 * panels for patient search, day-sheet appointments and unsigned scripts. Controls bind to view
 * model property names on the autowired view model. The patients panel is the only one visible at
 * first.
 */
#pragma warning disable
using Prism.Mvvm;
using SelleLio.Custom;
using SelleLio.Effects;
using SelleLio.ViewModels.Converters;
using SegmentedControl.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using iOSPicker = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Picker;
using iOSUpdateMode = Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode;

namespace SelleLio.Views {

    public partial class MainPage : CustomTitlePage {

        private MainPage ThePage;
        /// <summary>
        /// Phone title-bar switch; viewSwitch2 is the tablet copy inside the page, and OnIdiom
        /// shows one per device with a spacer in place of the other.
        /// </summary>
        private CustomSegmentedControl viewSwitch;
        private global::SegmentedControl.FormsPlugin.Abstractions.SegmentedControl viewSwitch2;
        private InfiniteListView patientsListView;
        private StackLayout searchByOptions;
        private Picker searchByPicker;
        private Entry nameEntry;
        private Picker providersPicker;
        private Picker clinicsPicker;
        private StackLayout patientActive;
        private ListView appointmentsListView;
        private Picker appointmentsProvidersPicker;
        private Picker appointmentsClinicsPicker;
        private StackLayout unsignedScriptsListView;

        /// <summary>
        /// The same intEnumConverter both serves as the "IntEnum" resource and maps the appointment
        /// picker's SelectedIndex to AppointmentGroup.
        /// </summary>
        private void InitializeComponent() {
            var intEnumConverter = new IntEnumConverter();
            var resources = new ResourceDictionary();
            resources.Add("IntEnum", intEnumConverter);
            resources.Add("BackgroundColor", new AppointmentStatusBackgroundColourConverter());
            resources.Add("Color", new AppointmentStatusForegroundColourConverter());

            ThePage = this;
            Resources = resources;
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Title = "Search";
            SetValue(Page.IconProperty, (FileImageSource)"hamburger.png");
            Style = (Style)Application.Current.Resources["contentPageStyle"];
            SetValue(iOSPage.UseSafeAreaProperty, true);

            // Title bar: segment switch on phones, empty spacer on tablets
            viewSwitch = new CustomSegmentedControl();
            viewSwitch.SetValue(global::SegmentedControl.FormsPlugin.Abstractions.SegmentedControl.SelectedSegmentProperty, 0);
            viewSwitch.Children.Add(new SegmentedControlOption { Text = "Patients" });
            viewSwitch.Children.Add(new SegmentedControlOption { Text = "Day Sheet" });
            viewSwitch.Children.Add(new SegmentedControlOption { Text = "Unsigned" });
            var titleSpacer = new StackLayout {
                HeightRequest = 1,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            TitleView = new OnIdiom<View> { Phone = viewSwitch, Tablet = titleSpacer };

            var settingsItem = new Xamarin.Forms.ToolbarItem { Order = ToolbarItemOrder.Primary };
            settingsItem.SetValue(MenuItem.IconProperty, (FileImageSource)"Settings");
            settingsItem.SetBinding(MenuItem.CommandProperty, "ShowSettingsCommand");
            ToolbarItems.Add(settingsItem);

            Padding = new OnIdiom<Thickness> {
                Phone = new OnPlatform<Thickness> { iOS = new Thickness(10, 10, 10, 10), Android = new Thickness(10, 10, 10, 10) },
                Tablet = new OnPlatform<Thickness> { iOS = new Thickness(10, 20, 10, 10), Android = new Thickness(10, 10, 10, 10) }
            };

            var rootLayout = new RelativeLayout();
            var mainStack = new StackLayout();

            // Segment switch inside the page on tablets
            viewSwitch2 = new global::SegmentedControl.FormsPlugin.Abstractions.SegmentedControl();
            viewSwitch2.SetValue(global::SegmentedControl.FormsPlugin.Abstractions.SegmentedControl.SelectedSegmentProperty, 0);
            viewSwitch2.SetDynamicResource(global::SegmentedControl.FormsPlugin.Abstractions.SegmentedControl.SelectedTextColorProperty, "PrimaryColor");
            viewSwitch2.Children.Add(new SegmentedControlOption { Text = "Patients" });
            viewSwitch2.Children.Add(new SegmentedControlOption { Text = "Day Sheet" });
            viewSwitch2.Children.Add(new SegmentedControlOption { Text = "Unsigned" });
            var switchSpacer = new StackLayout {
                HeightRequest = 1,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            mainStack.Children.Add(new OnIdiom<View> { Tablet = viewSwitch2, Phone = switchSpacer });

            // Patients
            patientsListView = new InfiniteListView();
            patientsListView.SetBinding(ListView.ItemsSourceProperty, "Patients");
            patientsListView.ItemTapped += OnPatientTapped;
            patientsListView.IsPullToRefreshEnabled = true;
            patientsListView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            patientsListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            patientsListView.SetBinding(InfiniteListView.LoadMoreCommandProperty, "LoadMorePatientsCommand");

            var patientsHeader = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5, 5, 5, 10)
            };

            searchByOptions = new StackLayout { Orientation = StackOrientation.Horizontal };
            searchByOptions.Children.Add(new Label {
                Text = "Search by: ",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0)
            });
            searchByPicker = new Picker();
            searchByPicker.SetBinding(Picker.ItemsSourceProperty, "SelectSearchFilterList");
            searchByPicker.ItemDisplayBinding = new Binding("FilterDisplayName");
            searchByPicker.SetBinding(Picker.SelectedItemProperty, "SelectedPatientFilter");
            searchByPicker.SetValue(iOSPicker.UpdateModeProperty, iOSUpdateMode.WhenFinished);
            searchByPicker.SetBinding(VisualElement.IsEnabledProperty, "IsNotBusy");
            searchByPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            searchByOptions.Children.Add(searchByPicker);
            patientsHeader.Children.Add(searchByOptions);

            nameEntry = new Entry {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 20
            };
            nameEntry.SetBinding(Entry.PlaceholderProperty, "PatientSearchFilterPlaceholder");
            nameEntry.SetBinding(Entry.TextProperty, "PatientSearchFilterValue");
            nameEntry.SetBinding(VisualElement.IsEnabledProperty, "IsNotBusy");
            nameEntry.HeightRequest = new OnPlatform<double> { iOS = 30, Android = 50 };
            nameEntry.Effects.Add(new ClearEntryEffect());
            patientsHeader.Children.Add(nameEntry);

            providersPicker = new Picker();
            providersPicker.SetBinding(Picker.ItemsSourceProperty, "Providers");
            providersPicker.ItemDisplayBinding = new Binding("FullName");
            providersPicker.SetBinding(Picker.SelectedItemProperty, "SelectedProvider");
            providersPicker.SetValue(iOSPicker.UpdateModeProperty, iOSUpdateMode.WhenFinished);
            providersPicker.SetBinding(VisualElement.IsEnabledProperty, "IsNotBusy");
            patientsHeader.Children.Add(providersPicker);

            clinicsPicker = new Picker();
            clinicsPicker.SetBinding(Picker.ItemsSourceProperty, "Clinics");
            clinicsPicker.ItemDisplayBinding = new Binding("ClinicName");
            clinicsPicker.SetBinding(Picker.SelectedItemProperty, "SelectedClinic");
            clinicsPicker.SetValue(iOSPicker.UpdateModeProperty, iOSUpdateMode.WhenFinished);
            clinicsPicker.SetBinding(VisualElement.IsEnabledProperty, "IsNotBusy");
            patientsHeader.Children.Add(clinicsPicker);

            patientActive = new StackLayout { Orientation = StackOrientation.Horizontal };
            var activeLabel = new Label {
                Text = "Active",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            activeLabel.SetBinding(VisualElement.IsEnabledProperty, "IsNotBusy");
            patientActive.Children.Add(activeLabel);
            var activeCheckBox = new CheckBox();
            activeCheckBox.SetBinding(CheckBox.IsCheckedProperty, "ShowActivePatients", BindingMode.TwoWay);
            activeCheckBox.SetBinding(VisualElement.IsEnabledProperty, "IsNotBusy");
            patientActive.Children.Add(activeCheckBox);
            patientsHeader.Children.Add(patientActive);

            var searchButton = new Button {
                Text = "Search",
                BorderWidth = 1
            };
            searchButton.SetBinding(Button.CommandProperty, "SearchPatientCommand");
            searchButton.Style = (Style)Application.Current.Resources["ActionButton"];
            patientsHeader.Children.Add(searchButton);

            var recordsLabel = new Label();
            recordsLabel.SetBinding(Label.TextProperty, "NumberOfRecordsLabel");
            patientsHeader.Children.Add(recordsLabel);
            patientsListView.Header = patientsHeader;

            var patientIosTemplate = new DataTemplate();
            var patientAndroidTemplate = new DataTemplate();
            var patientTemplates = new OnPlatform<DataTemplate>();
            ((IDataTemplate)patientIosTemplate).LoadTemplate = CreateRecordCellWithArrow;
            patientTemplates.iOS = patientIosTemplate;
            ((IDataTemplate)patientAndroidTemplate).LoadTemplate = CreateRecordCell;
            patientTemplates.Android = patientAndroidTemplate;
            patientsListView.ItemTemplate = patientTemplates;
            mainStack.Children.Add(patientsListView);

            // Day sheet
            appointmentsListView = new ListView { HasUnevenRows = true };
            appointmentsListView.SetBinding(ListView.ItemsSourceProperty, "Appointments");
            appointmentsListView.ItemTapped += OnAppointmentTapped;
            appointmentsListView.IsPullToRefreshEnabled = true;
            appointmentsListView.SetBinding(ListView.RefreshCommandProperty, "RefreshAppointmentsCommand");
            appointmentsListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshingAppointments");
            appointmentsListView.IsVisible = false;

            var appointmentsHeader = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5, 5, 5, 10)
            };

            appointmentsProvidersPicker = new Picker();
            appointmentsProvidersPicker.SetBinding(Picker.ItemsSourceProperty, "AppointmentProviders");
            appointmentsProvidersPicker.ItemDisplayBinding = new Binding("FullName");
            appointmentsProvidersPicker.SetBinding(Picker.SelectedItemProperty, "SelectedAppointmentProvider");
            appointmentsProvidersPicker.SetValue(iOSPicker.UpdateModeProperty, iOSUpdateMode.WhenFinished);
            appointmentsHeader.Children.Add(appointmentsProvidersPicker);

            appointmentsClinicsPicker = new Picker();
            appointmentsClinicsPicker.SetBinding(Picker.ItemsSourceProperty, "AppointmentClinics");
            appointmentsClinicsPicker.ItemDisplayBinding = new Binding("ClinicName");
            appointmentsClinicsPicker.SetBinding(Picker.SelectedItemProperty, "SelectedAppointmentClinic");
            appointmentsClinicsPicker.SetValue(iOSPicker.UpdateModeProperty, iOSUpdateMode.WhenFinished);
            appointmentsHeader.Children.Add(appointmentsClinicsPicker);

            var appointmentDatePicker = new DatePicker { Format = "MMM dd, yyyy" };
            appointmentDatePicker.SetBinding(DatePicker.DateProperty, "Date");
            appointmentDatePicker.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.DatePicker.UpdateModeProperty, iOSUpdateMode.WhenFinished);
            appointmentsHeader.Children.Add(appointmentDatePicker);

            var appointmentTypesPicker = new Picker();
            appointmentTypesPicker.SetBinding(Picker.ItemsSourceProperty, "AppointmentTypes");
            appointmentTypesPicker.SetBinding(Picker.SelectedIndexProperty, new Binding("AppointmentGroup", BindingMode.TwoWay, intEnumConverter));
            appointmentsHeader.Children.Add(appointmentTypesPicker);

            var appointmentsCountLabel = new Label();
            appointmentsCountLabel.SetBinding(Label.TextProperty, "NumberOfAppointmentsLabel");
            appointmentsHeader.Children.Add(appointmentsCountLabel);
            appointmentsListView.Header = appointmentsHeader;

            var appointmentIosTemplate = new DataTemplate();
            var appointmentAndroidTemplate = new DataTemplate();
            var appointmentTemplates = new OnPlatform<DataTemplate>();
            ((IDataTemplate)appointmentIosTemplate).LoadTemplate = CreateAppointmentCell;
            appointmentTemplates.iOS = appointmentIosTemplate;
            ((IDataTemplate)appointmentAndroidTemplate).LoadTemplate = CreateAppointmentCell;
            appointmentTemplates.Android = appointmentAndroidTemplate;
            appointmentsListView.ItemTemplate = appointmentTemplates;
            mainStack.Children.Add(appointmentsListView);

            // Unsigned scripts
            unsignedScriptsListView = new StackLayout {
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scriptsHeader = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var scriptsCountRow = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            scriptsCountRow.Children.Add(new Label {
                Text = "Unsigned Scripts: ",
                Font = Font.SystemFontOfSize(15, FontAttributes.Bold)
            });
            var scriptsCountLabel = new Label { Font = Font.SystemFontOfSize(15) };
            scriptsCountLabel.SetBinding(Label.TextProperty, "UnsignedScripts.Count");
            scriptsCountRow.Children.Add(scriptsCountLabel);
            scriptsHeader.Children.Add(scriptsCountRow);
            scriptsHeader.Children.Add(new BoxView {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            unsignedScriptsListView.Children.Add(scriptsHeader);

            var scriptsList = new ListView { RowHeight = 100 };
            scriptsList.SetBinding(ListView.ItemsSourceProperty, "UnsignedScripts");
            scriptsList.ItemTapped += OnScriptTapped;
            scriptsList.IsPullToRefreshEnabled = true;
            scriptsList.SetBinding(ListView.RefreshCommandProperty, "RefreshScriptsCommand");
            scriptsList.SetBinding(ListView.IsRefreshingProperty, "IsRefreshingScripts");
            scriptsList.VerticalOptions = LayoutOptions.FillAndExpand;
            scriptsList.HorizontalOptions = LayoutOptions.FillAndExpand;
            var scriptTemplate = new DataTemplate();
            ((IDataTemplate)scriptTemplate).LoadTemplate = new UnsignedScriptCellTemplate { root = this }.LoadDataTemplate;
            scriptsList.ItemTemplate = scriptTemplate;
            unsignedScriptsListView.Children.Add(scriptsList);
            mainStack.Children.Add(unsignedScriptsListView);

            rootLayout.Children.Add(mainStack,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width * 1),
                Constraint.RelativeToParent(parent => parent.Height * 1));

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            rootLayout.Children.Add(busyIndicator,
                Constraint.RelativeToParent(parent => parent.Width * 0.45),
                Constraint.RelativeToParent(parent => parent.Height * 0.45));

            Content = rootLayout;
        }
    }
}
