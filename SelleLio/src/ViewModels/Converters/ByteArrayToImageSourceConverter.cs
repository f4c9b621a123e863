/*
 * Turns a byte array bound in the view into an image source, and gives null for a null value.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace SelleLio.ViewModels.Converters
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ImageSource imageSource = null;
            if (value != null)
            {
                // Any non-null value that is not a byte array makes this cast throw.
                byte[] imageBytes = (byte[])value;
                // The factory builds a new stream over the same bytes each time the image is
                // opened, so it can be read more than once.
                imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
            }
            return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
