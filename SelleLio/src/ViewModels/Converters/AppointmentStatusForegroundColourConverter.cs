/*
 * Picks a text colour for an appointment row from its status and the current theme. In the dark
 * theme every branch returns the same light grey, so only the light theme varies by status.
 */
using SelleLio.Models;
using System;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    public class AppointmentStatusForegroundColourConverter : IValueConverter
    {
        public enum Theme : int
        {
            Unspecified,
            Light,
            Dark
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var currTheme = Xamarin.Forms.Application.Current.RequestedTheme;

            if (value == null)
            {
                // A null value gets the same colour as an unlisted status.
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#efefef") : Color.FromHex("#0c126c");
            }
            AppointmentModel model = value as AppointmentModel;
            // These six statuses all use black text in the light theme.
            if (model.Status == AppointmentStatus.Scheduled ||
                model.Status == AppointmentStatus.Waiting ||
                model.Status == AppointmentStatus.WithStaff ||
                model.Status == AppointmentStatus.WithProvider ||
                model.Status == AppointmentStatus.CheckedOut ||
                model.Status == AppointmentStatus.Missed )
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#efefef") : Color.Black;
            }
            else if (model.Status == AppointmentStatus.Cancelled)
            {
                // Cancelled is the only status with red text, and only in the light theme.
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#efefef") : Color.FromHex("#ed0303");
            }
            else
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#efefef") : Color.FromHex("#0c126c");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
