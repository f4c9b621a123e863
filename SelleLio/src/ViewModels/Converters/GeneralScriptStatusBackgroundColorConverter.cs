/*
 * Picks a background colour for a general script row from its cancellation state, whether it is
 * comment-based, and whether today falls before, inside or after its date range, in the current
 * theme. The checks run in order and the first match wins.
 */
using SelleLio.Models;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    public class GeneralScriptStatusBackgroundColorConverter : IValueConverter
    {
        public enum Theme : int
        {
            Unspecified,
            Light,
            Dark
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Placeholder rows are transparent. This is checked before the type test below.
            if (value is GeneralScriptsPageViewModel.DummyGeneralScriptModel)
            {
                return Color.Transparent;
            }

            GeneralScriptModel model = value as GeneralScriptModel;

            if (model == null)
            {
                return Color.Transparent;
            }
            var currTheme = Xamarin.Forms.Application.Current.RequestedTheme;
            // Red when the script itself is cancelled, or when it has at least one medication and
            // every medication is cancelled with a cancel date on or before today. A null
            // CancelDate compares false and so blocks the rule. For example, two medications
            // cancelled yesterday give red, but if one has a cancel date tomorrow they do not.
            if(model.IsCancelled || 
                (model.Medications != null && model.Medications.Count > 0 && model.Medications.All(o => o.IsCancelled && o.CancelDate?.Date <= DateTime.Today.Date)))
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#4f0500") : Color.FromHex("#FFb2b2");
            }
            // Comment-based scripts skip the date colours, though cancellation above still
            // applies.
            if(model.IsCommentBased)
            {
                return Color.Transparent;
            }
            // Both ends of the range are inclusive, so a script is active on its start and end
            // days.
            if (DateTime.Now.Date >= model.EarliestStartDate.Date &&
                DateTime.Now.Date <= model.LatestEndDate.Date)
            {
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#8c6c0d") : Color.FromHex("#FFFD9E");
            }
            if (model.EarliestStartDate.Date.CompareTo(DateTime.Now.Date) > 0)
            {
                // A script starting on a later day is grey.
                return currTheme == OSAppTheme.Dark ? Color.FromHex("#4a4945") : Color.FromHex("#dbdbdb");
            }
            else
            {
                // A script that has already ended is transparent.
                return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
