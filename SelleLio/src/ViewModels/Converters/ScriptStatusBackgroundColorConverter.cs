/*
 * Picks a background colour for an opioid script row from its cancellation and its start and
 * actual end dates, in the current theme. The checks run in order and the first match wins.
 */
using SelleLio.Models;
using System;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    public class ScriptStatusBackgroundColorConverter : IValueConverter
    {
        public enum Theme : int
        {
            Unspecified,
            Light,
            Dark
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OpioidScriptModel model = value as OpioidScriptModel;
            if (model == null)
            {
                return Color.Transparent;
            }
            var currTheme = Xamarin.Forms.Application.Current.RequestedTheme;
            if (model.IsCancelled )
            {
                // A cancelled script is red only when its start date is after its actual end date.
                // For example, start on the 10th and end on the 5th gives red. Otherwise a
                // cancelled script falls through to the date rules.
                if (model.StartDate.Date > model.ActualEndDate.Date)
                {
                    return currTheme == OSAppTheme.Dark ? Color.FromHex("#4f0500") : Color.FromHex("#FFb2b2");
                }
            }
            // Both ends of the range are inclusive, so today counts as active on the start and end
            // days.
            if (DateTime.Now.Date >= model.StartDate.Date &&
                DateTime.Now.Date <= model.ActualEndDate.Date)
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#8c6c0d") : Color.FromHex("#FFFD9E");
            }
            if (model.StartDate.Date.CompareTo(DateTime.Now.Date) > 0)
            {
                // A script starting on a later day is grey. An ended one gets transparent below.
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#4a4945") : Color.FromHex("#dbdbdb");
            }
            else
            {
                return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
