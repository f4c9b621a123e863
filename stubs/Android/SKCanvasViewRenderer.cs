// Stands in for the Android renderer of SkiaSharp.Views.Forms' canvas view. Drawing is the device's
// part: when the platform shows the view, and each time the view is invalidated, the renderer draws
// it on a real SkiaSharp surface of the view's requested size, which the app paints through the
// view's PaintSurface, and keeps the last image drawn.
using System;
using Android.Content;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(SKCanvasView), typeof(SKCanvasViewRenderer))]

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasViewRenderer : ViewRenderer<SKCanvasView, AView>
    {
        public SKCanvasViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The image last drawn.
        /// </summary>
        public SKImage Image { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<SKCanvasView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.SurfaceInvalidated -= OnSurfaceInvalidated;
            if (e.NewElement != null)
            {
                e.NewElement.SurfaceInvalidated += OnSurfaceInvalidated;
                Draw();
            }
        }

        void OnSurfaceInvalidated(object sender, EventArgs e)
        {
            Draw();
        }

        void Draw()
        {
            var info = new SKImageInfo(Math.Max(1, (int)Element.WidthRequest), Math.Max(1, (int)Element.HeightRequest));
            using (var surface = SKSurface.Create(info))
            {
                Element.SendPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                Image = surface.Snapshot();
            }
        }
    }
}
