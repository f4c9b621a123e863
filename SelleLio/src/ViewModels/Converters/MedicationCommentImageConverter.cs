/*
 * Chooses the icon for a medication comment button: a comment image when text is present,
 * otherwise a plus icon suited to the theme.
 */
using SelleLio.Models;
using System;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    public class MedicationCommentImageConverter : IValueConverter
    {
        public enum Theme : int
        {
            Unspecified,
            Light,
            Dark
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value == null)
            {
                // A comment never set counts as empty, so the plus icon offers to add one.
                value = string.Empty;
            }
            // Any non-empty text, even only spaces, shows the comment icon.
            if (value.ToString().Length > 0)
            {
                // The comment icon is the same in both themes. Only the plus icon has a dark
                // variant.
                return ImageSource.FromResource("SelleLio.Views.Images.MedComment.png");
            }
            else
            {
                if (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
                {
                    return ImageSource.FromResource("SelleLio.Views.Images.plusWhite.png");
                }
                return ImageSource.FromResource("SelleLio.Views.Images.plus.png");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
