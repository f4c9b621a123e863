/*
 * Shows one of three lists, patients, appointments or unsigned scripts, and switches between them
 * with a segmented control: tablets and desktops use viewSwitch2, other idioms use viewSwitch. Row
 * taps pass the tapped item to a view-model command and then clear the list selection. When the
 * binding context arrives, the page gives the view model an ApplyPermissions delegate that can
 * remove the appointments segment, and ViewSwitch_ValueChanged shifts indices to match. The page
 * also builds row cells in code, pulling converters and styles from page resources first and
 * application resources second.
 */
namespace SelleLio.Views
{

	using SelleLio.Custom;
	using SelleLio.Models;

	using SegmentedControl.FormsPlugin.Abstractions;
	using ValueChangedEventArgs = SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs;

	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class MainPage : CustomTitlePage
	{
		/// <summary>
		/// Uses an `as` cast, so this is null whenever BindingContext is missing or is not a
		/// MainPageViewModel.
		/// </summary>
		public ViewModels.MainPageViewModel ViewModel => BindingContext as ViewModels.MainPageViewModel;

		public MainPage()
		{
			InitializeComponent();


			// ViewSwitch_ValueChanged and ApplyPermissions use this same idiom test, so the
			// control subscribed here is the one they read and change later.
			if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
			{
				viewSwitch2.ValueChanged += ViewSwitch_ValueChanged;
			}
			else
			{
				viewSwitch.ValueChanged += ViewSwitch_ValueChanged;
			}

			nameEntry.ReturnType = ReturnType.Search;
			// Relies on InitializeComponent having set a MainPageViewModel as BindingContext; if
			// it has not, ViewModel is null here and this line throws a NullReferenceException.
			nameEntry.ReturnCommand = ViewModel.SearchPatientCommand;
			SetSegmentedControlStyle();
		}

		/// <summary>
		/// Turns the selected segment into a list index and makes exactly one of the three lists
		/// visible.
		/// </summary>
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

			// Without the day-sheet segment, the segments after it sit one place lower.
			if (controlIndex > 0 && ViewModel.User?.Permissions.CanViewPatientAppointments == false)
			{
				// Example: without the permission the segments are Patients and Scripts, so
				// picking Scripts gives index 1, which becomes 2 and shows the scripts list. If
				// User is null, the `?.` chain gives null, and null == false is false, so the
				// index is not shifted.
				controlIndex++;
			}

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
				// Any index above 2 leaves the current visibility unchanged.
				default:
					return;
			}
		}

		/// <summary>
		/// A tap on an item that is not a PatientModel passes null to CanExecute, and the command
		/// decides whether to run.
		/// </summary>
		public void OnPatientTapped(object sender, ItemTappedEventArgs args)
		{
			var patient = args.Item as PatientModel;

			if (ViewModel.ShowPatientCommand.CanExecute(patient))
			{
				ViewModel.ShowPatientCommand.Execute(patient);
			}

			(sender as ListView).SelectedItem = null;
		}

		/// <summary>
		/// Works like OnPatientTapped, but for appointment rows and ShowAppointmentPatientCommand.
		/// </summary>
		void OnAppointmentTapped(object sender, ItemTappedEventArgs args)
		{
			var item = args.Item as AppointmentModel;

			if (ViewModel.ShowAppointmentPatientCommand.CanExecute(item))
			{
				ViewModel.ShowAppointmentPatientCommand.Execute(item);
			}

			(sender as ListView).SelectedItem = null;
		}

		/// <summary>
		/// Works like OnPatientTapped, but for unsigned script rows and ShowScriptCommand.
		/// </summary>
		void OnScriptTapped(object sender, ItemTappedEventArgs args)
		{
			var item = args.Item as UnsignedScriptModel;

			if (ViewModel.ShowScriptCommand.CanExecute(item))
			{
				ViewModel.ShowScriptCommand.Execute(item);
			}

			(sender as ListView).SelectedItem = null;
		}



		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// The delegate is installed each time the context changes to a MainPageViewModel, and
			// it captures this page's controls.
			if (ViewModel != null)
			{
				// The handler touches only the shown control's segment at position 1, the appointments
				// segment, and removes it only when the user lacks the right to view appointments.
				// It always returns true.
				ViewModel.ApplyPermissions = () =>
				{
					// Expects ViewModel.User to be set by the time the view model invokes the
					// delegate.
					if (!ViewModel.User.Permissions.CanViewPatientAppointments)
					{
						if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
						{   // hide Appointent SegmentedControl option
							// Each call removes whatever child is at position 1 at that moment,
							// and the index shift in ViewSwitch_ValueChanged assumes that exactly
							// one segment was removed.
							viewSwitch2.Children.RemoveAt(1);
						}
						else if (Device.Idiom == TargetIdiom.Phone)
						{
							// Idioms other than tablet, desktop and phone keep every segment.
							viewSwitch.Children.RemoveAt(1);
						}
					}
					return true;
				};
			}
		}

		/// <summary>
		/// SetAppThemeColor takes a light-theme value and then a dark-theme value, so the colours
		/// follow the system theme.
		/// </summary>
		void SetSegmentedControlStyle()
		{
			// Android sets the tint, the selected text colour and the background on both controls.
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

        // Row showing a record's name, an alert marker and a navigation arrow.
        private static object CreateRecordCellWithArrow()
        {
            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // Binds to NameAndRecordId on the row's item.
            nameLabel.SetBinding(Label.TextProperty, "NameAndRecordId");

            var alertLabel = new Label
            {
                Text = "! ",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(237, 3, 3)
            };
            // The alert marker shows only when the item's ShowAlertSymbol is true.
            alertLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowAlertSymbol");

            var arrowLabel = new Label
            {
                Text = "> ",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Silver,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The name expands from the start and the arrow expands toward the end, which pushes
            // the arrow to the right edge of the row.
            arrowLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowArrow");

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 5, 5, 5),
                Children = { nameLabel, alertLabel, arrowLabel }
            };

            // The object return type fits the Func<object> factory that a DataTemplate constructor
            // accepts, and every call builds new views for its row.
            return new ViewCell { View = new ContentView { Content = row } };
        }

        // Row showing a record's name and an alert marker.
        private static object CreateRecordCell()
        {
            // This name label does not expand and keeps the default font size, so the alert marker
            // sits right after the name.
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

		/// <summary>
		/// Looks in the page's own resources first and then in the application's, and the
		/// application indexer throws when neither has the key.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}

		private ViewCell CreateAppointmentCell()
		{
			// Both are hard casts, so a resource of any other type throws an InvalidCastException
			// when the cell is created.
			var backgroundConverter = (IValueConverter)GetStaticResource("BackgroundColor");
			var colorConverter = (IValueConverter)GetStaticResource("Color");

			var rowLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(0, 2, 0, 2),
				Padding = new Thickness(5, 5, 5, 5)
			};
			// The "." path passes the whole appointment to the converter, so the row background
			// depends on the full item rather than on one property.
			rowLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: backgroundConverter));

			var textLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.Transparent
			};

			var overviewLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				FontAttributes = FontAttributes.Bold
			};
			overviewLabel.SetBinding(Label.TextProperty, new Binding("Overview"));
			// Every text label in the row takes its colour from the same converter applied to the
			// whole item.
			overviewLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			textLayout.Children.Add(overviewLabel);

			var detailsLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			detailsLabel.SetBinding(Label.TextProperty, new Binding("Details"));
			detailsLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			textLayout.Children.Add(detailsLabel);

			var commentsLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};
			// The caption and the comment text are both hidden unless ShowComments is true.
			commentsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowComments"));

			var commentsCaptionLabel = new Label
			{
				Text = "Comments: ",
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			commentsCaptionLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			commentsLayout.Children.Add(commentsCaptionLabel);

			var commentsLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			commentsLabel.SetBinding(Label.TextProperty, new Binding("Comments"));
			commentsLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			commentsLayout.Children.Add(commentsLabel);

			textLayout.Children.Add(commentsLayout);
			rowLayout.Children.Add(textLayout);

			var actionLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			var optionsButton = new ImageButton
			{
				Style = (Style)GetStaticResource("MenuIcon")
			};
			// The source is the page, so this path reaches the view model's command while the
			// button's own context stays the row item.
			optionsButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DisplayOptionsCommand", source: this));
			optionsButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanShowOptions"));
			// The row item itself becomes the command parameter, so the command knows which
			// appointment was chosen.
			optionsButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
			actionLayout.Children.Add(optionsButton);

			var arrowLabel = new Label
			{
				Text = "> ",
				FontSize = 20,
				HorizontalOptions = LayoutOptions.End,
				TextColor = Color.Silver,
				VerticalTextAlignment = TextAlignment.Center
			};
			// The arrow's visibility comes from the item's ShowArrow property, so it shows only
			// for appointments where that is true.
			arrowLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowArrow"));
			actionLayout.Children.Add(arrowLabel);

			rowLayout.Children.Add(actionLayout);

			var contentView = new ContentView
			{
				Content = rowLayout
			};

			// Returns a ViewCell directly, unlike the record cell builders, which return object.
			return new ViewCell
			{
				View = contentView
			};
		}

        /// <summary>
        /// Builds the row view for the unsigned scripts list; each call to LoadDataTemplate returns a new
        /// ViewCell, so no views are shared between rows.
        /// </summary>
        private sealed class UnsignedScriptCellTemplate
        {
            /// <summary>
            /// Used only by FindStyle to search the page's resources, and it may stay null, in
            /// which case only application resources are searched.
            /// </summary>
            internal MainPage root;

            public UnsignedScriptCellTemplate()
            {
            }

            /// <summary>
            /// Stacks the patient line, the details and the overview vertically on the left, with
            /// printer and check icons grouped on the right.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Label patientLabel = new Label
                {
                    Font = Font.SystemFontOfSize(NamedSize.Medium, FontAttributes.Bold),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // A nested path, so it reads Details from the item's Patient object.
                patientLabel.SetBinding(Label.TextProperty, "Patient.Details");

                Label detailsLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                detailsLabel.SetBinding(Label.TextProperty, "Details");

                Label overviewLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                overviewLabel.SetBinding(Label.TextProperty, "Overview");

                StackLayout stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5.0, 5.0, 5.0, 5.0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        patientLabel,
                        detailsLabel,
                        overviewLabel
                    }
                };

                // FindStyle can return null, and then the icon is left without a style.
                Image printerIcon = new Image
                {
                    Style = FindStyle("PrinterIcon")
                };
                // The printer icon shows only when the item's PrintIcon is true.
                printerIcon.SetBinding(VisualElement.IsVisibleProperty, "PrintIcon");

                Image checkIcon = new Image
                {
                    Style = FindStyle("CheckIcon")
                };
                // The check icon shows only when the item's IsSigned is true.
                checkIcon.SetBinding(VisualElement.IsVisibleProperty, "IsSigned");

                return new ViewCell
                {
                    View = new ContentView
                    {
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                stackLayout,
                                new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    HorizontalOptions = LayoutOptions.End,
                                    Children =
                                    {
                                        printerIcon,
                                        checkIcon
                                    }
                                }
                            }
                        }
                    }
                };
            }

            /// <summary>
            /// Checks the page's resources, then the application's, and returns null when neither
            /// has the key.
            /// </summary>
            private Style FindStyle(string key)
            {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                {
                    // If the page has the key but its value is not a Style, this returns null
                    // without trying the application resources.
                    return value as Style;
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value as Style;
                }
                return null;
            }
        }
	}
}
