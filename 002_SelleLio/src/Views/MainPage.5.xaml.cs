using Xamarin.Forms;

namespace SelleLio.Views
{
    public partial class MainPage : CustomTitlePage
    {
        /// <summary>
        /// Builds the row view for the patient list; each call to LoadDataTemplate returns a new
        /// ViewCell, so no views are shared between rows.
        /// </summary>
        private sealed class PatientCellTemplate
        {
            /// <summary>
            /// May stay null, in which case FindStyle looks only in the application resources.
            /// </summary>
            internal MainPage root;

            public PatientCellTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                Label patientLabel = new Label
                {
                    Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Bold"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                };
                // Bindings are string paths resolved against each row's BindingContext, so a
                // misspelled path shows an empty label instead of failing.
                patientLabel.SetBinding(Label.TextProperty, "Patient.Details");

                Label detailsLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                };
                detailsLabel.SetBinding(Label.TextProperty, "Details");

                Label overviewLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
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

                // If neither resource dictionary holds the key, Style is null and the image keeps
                // its default look.
                Image printerIcon = new Image
                {
                    Style = FindStyle("PrinterIcon")
                };
                // The printer and check icons toggle independently, so a row can show neither,
                // one, or both.
                printerIcon.SetBinding(VisualElement.IsVisibleProperty, "PrintIcon");

                Image checkIcon = new Image
                {
                    Style = FindStyle("CheckIcon")
                };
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
            /// Looks in the page resources first, then the application resources, so a page style
            /// overrides an application style with the same key.
            /// </summary>
            private Style FindStyle(string key)
            {
                object value;
                // A key that is found but not a Style yields null here, and the application
                // resources are not searched.
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                {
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
