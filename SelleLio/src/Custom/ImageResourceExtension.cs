/*
 * XAML markup extension that turns a Source string into an embedded-resource ImageSource,
 * returning null when Source is unset.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Custom
{
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            return Xamarin.Forms.ImageSource.FromResource(Source);
        }
    }
}
