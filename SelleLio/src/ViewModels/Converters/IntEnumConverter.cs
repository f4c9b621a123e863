/*
 * Converts an enum value to its underlying integer, and converts an integer back to the target
 * enum type.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    /// <summary>
    /// Binds an enum to a picker's SelectedIndex.
    /// </summary>
    public class IntEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an enum, null included, becomes index 0.
            return value is Enum ? System.Convert.ToInt32(value) : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an int becomes 0. Enum.ToObject does not check that a member
            // exists for the number.
            return Enum.ToObject(targetType, value is int index ? index : 0);
        }
    }
}
