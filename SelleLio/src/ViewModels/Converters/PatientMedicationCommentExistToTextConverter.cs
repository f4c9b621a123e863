using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    /// <summary>
    /// Tells the user, on a script row, that the patient has medication comments.
    /// </summary>
    public class PatientMedicationCommentExistToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool exists && exists ? " - Has medication comments" : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
