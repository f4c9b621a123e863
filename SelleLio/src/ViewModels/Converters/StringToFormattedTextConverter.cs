using SelleLio.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    /// <summary>
    /// Turns text with &lt;b&gt;, &lt;i&gt; and &lt;u&gt; markup into formatted text.
    /// </summary>
    public class StringToFormattedTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string ?? string.Empty).ToFormattedString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
