/*
 * Picks a background colour for an appointment row from its status and the app's current light or
 * dark theme. Scheduled appointments are shaded by whether they fall on a later day. Waiting,
 * with-staff and with-provider share one colour, and checked-out, cancelled and missed each have
 * their own.
 */
using SelleLio.Models;
using System;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    public class AppointmentStatusBackgroundColourConverter : IValueConverter
    {
        public enum Theme :int
        {
            Unspecified,
            Light,
            Dark
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gives transparent in both themes, before the theme is read.
            if (value == null)
            {
                return Color.Transparent;
            }

            var currTheme = Xamarin.Forms.Application.Current.RequestedTheme;

            AppointmentModel model = value as AppointmentModel;
            if (model.Status == AppointmentStatus.Scheduled)
            {
                var date = model.ScheduledDateTime.Date;
                var now = DateTime.Now.Date;
                // Both dates are taken at midnight, so only calendar days count. For example, an
                // appointment tomorrow gives Days 1 and grey, while one later today gives 0 and
                // the plain colour.
                var diff = date - now;
                if (diff.Days > 0)
                {
                    return currTheme == OSAppTheme.Dark ? Color.FromHex("#4a4945") : Color.FromHex("#dbdbdb");
                }
                else
                {
                    return currTheme == OSAppTheme.Dark ? Color.Transparent : Color.White;
                }
            }
            else if (model.Status == AppointmentStatus.Waiting ||
                    model.Status == AppointmentStatus.WithProvider ||
                    model.Status == AppointmentStatus.WithStaff)
            {
                // The three in-progress statuses share one yellow shade.
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#8c6c0d") : Color.FromHex("#FFFD9E");
            }
            else if (model.Status == AppointmentStatus.CheckedOut)
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#3c5246"): Color.FromHex("#ADEDCC");
            }
            else if (model.Status == AppointmentStatus.Cancelled)
            {
                // In the light theme a cancelled row is white like the fallback. Only the dark
                // theme marks it in red.
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#4f0500") : Color.White;
            }
            else if (model.Status == AppointmentStatus.Missed)
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#411c57") : Color.FromHex("#F1D9FF");
            }
            else
            {
                // Any other status gets the plain row colour for the theme.
                return currTheme == OSAppTheme.Dark ? Color.Transparent : Color.White;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
