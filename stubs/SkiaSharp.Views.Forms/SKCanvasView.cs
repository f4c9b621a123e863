// Stand-in for what the app uses from SkiaSharp.Views.Forms, which is not served here (SkiaSharp
// itself is): the canvas view, its paint event and the colour conversion. Drawing is the device's
// part: the platform's renderer draws a shown view through SendPaintSurface and draws it again
// when it is invalidated.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// For the platform: raised by InvalidateSurface, so that the view is drawn again.
        /// </summary>
        public event EventHandler SurfaceInvalidated;

        public void InvalidateSurface()
        {
            SurfaceInvalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// For the platform: lets the app paint the surface being drawn.
        /// </summary>
        public void SendPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Xamarin.Forms.Color color)
        {
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        // Color.Default carries -1 in every component; it becomes 0 (transparent).
        private static byte ToByte(double component)
        {
            return (byte)Math.Round(Math.Max(0, Math.Min(1, component)) * 255);
        }
    }
}
