/*
 * Replaces the renderer for every Xamarin.Forms WebView, so the native web view has a transparent
 * background and what lies behind it shows through.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(SelleLio.Droid.Renderers.TransparentWebViewRenderer))]

namespace SelleLio.Droid.Renderers
{
    public class TransparentWebViewRenderer : WebViewRenderer
    {
        public TransparentWebViewRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Runs on each element change, after the base has created the control.
            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }
}
