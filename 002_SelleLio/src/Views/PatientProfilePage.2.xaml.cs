using SelleLio.Interfaces;
using SelleLio.Resources;
using SelleLio.Settings;
using SelleLio.ViewModels.Converters;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientProfilePage : ContentPage
    {
        private DataTemplate CreateProfileItemTemplate()
        {
            // The factory runs once per realized item, so each entry gets its own labels and
            // bindings.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var firstLabel = new Label();
                firstLabel.SetBinding(Label.FormattedTextProperty,
                    new Binding("TheText1", converter: FindConverter("StringToFormattedTextConverter")));
                // The negative bottom margin here and negative top margin on the second label pull
                // the two lines together so they read as one entry.
                firstLabel.Margin = new Thickness(15, 0, 5, -5);
                layout.Children.Add(firstLabel);

                var secondLabel = new Label();
                secondLabel.SetBinding(Label.FormattedTextProperty,
                    new Binding("TheText2", converter: FindConverter("StringToFormattedTextConverter")));
                secondLabel.Margin = new Thickness(15, -5, 5, 5);
                layout.Children.Add(secondLabel);

                return layout;
            });
        }

        /// <summary>
        /// Looks up a converter by key, checking the page's own resources before the application's,
        /// so a page-level entry shadows an app-wide one. Returns null when neither has the key or
        /// the entry is not an IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            var application = Application.Current;
            if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            return null;
        }
    }
}
