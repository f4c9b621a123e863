/*
 * Registers a plain ScrollViewRenderer for CustomScrollView, so that view renders as a standard
 * Android scroll view with no changes.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SelleLio.Custom.CustomScrollView), typeof(SelleLio.Droid.Renderers.CustomScrollViewRenderer))]

namespace SelleLio.Droid.Renderers
{
    public class CustomScrollViewRenderer : ScrollViewRenderer
    {
        public CustomScrollViewRenderer(Context context) : base(context)
        {
        }
    }
}
