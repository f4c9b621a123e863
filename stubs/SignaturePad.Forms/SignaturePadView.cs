// Stand-in for the SignaturePad.Forms control, which is not served here. Drawing on the pad is the
// device's part, so a test adds strokes through SignaturePadCanvas.AddStroke (and wipes them with
// Clear); the image of the strokes is drawn for real with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeColorProperty = ColorProperty(nameof(StrokeColor), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
            nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(
            nameof(CaptionText), typeof(string), typeof(SignaturePadView), string.Empty);

        public static readonly BindableProperty CaptionTextColorProperty = ColorProperty(nameof(CaptionTextColor), Color.Gray);

        public static readonly BindableProperty ClearTextColorProperty = ColorProperty(nameof(ClearTextColor), Color.Gray);

        public static readonly BindableProperty PromptTextColorProperty = ColorProperty(nameof(PromptTextColor), Color.Gray);

        public static readonly BindableProperty SignatureLineColorProperty = ColorProperty(nameof(SignatureLineColor), Color.Gray);

        private const float Margin = 5;

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public string CaptionText
        {
            get => (string)GetValue(CaptionTextProperty);
            set => SetValue(CaptionTextProperty, value);
        }

        public Color CaptionTextColor
        {
            get => (Color)GetValue(CaptionTextColorProperty);
            set => SetValue(CaptionTextColorProperty, value);
        }

        public Color ClearTextColor
        {
            get => (Color)GetValue(ClearTextColorProperty);
            set => SetValue(ClearTextColorProperty, value);
        }

        public Color PromptTextColor
        {
            get => (Color)GetValue(PromptTextColorProperty);
            set => SetValue(PromptTextColorProperty, value);
        }

        public Color SignatureLineColor
        {
            get => (Color)GetValue(SignatureLineColorProperty);
            set => SetValue(SignatureLineColorProperty, value);
        }

        public SignaturePadCanvasView SignaturePadCanvas { get; } = new SignaturePadCanvasView();

        public IEnumerable<Point> Points => SignaturePadCanvas.Points;

        /// <summary>
        /// Draws the strokes on fillColor, StrokeWidth wide. Cropped: the strokes' bounds plus a small
        /// margin; otherwise the area from 0,0 to the strokes (at least the view's size, once laid out).
        /// No target size is asked for, so the image is 1:1 and keepAspectRatio changes nothing.
        /// Returns null when nothing has been drawn.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, bool shouldCrop, bool keepAspectRatio)
        {
            var strokes = SignaturePadCanvas.Strokes;
            if (strokes.Count == 0)
            {
                return Task.FromResult<Stream>(null);
            }

            var points = strokes.SelectMany(s => s).ToList();
            float pad = StrokeWidth / 2 + Margin;
            float left = 0, top = 0;
            float right = (float)points.Max(p => p.X) + pad;
            float bottom = (float)points.Max(p => p.Y) + pad;
            if (shouldCrop)
            {
                left = (float)points.Min(p => p.X) - pad;
                top = (float)points.Min(p => p.Y) - pad;
            }
            else
            {
                right = Math.Max(right, (float)Width);
                bottom = Math.Max(bottom, (float)Height);
            }

            var info = new SKImageInfo((int)Math.Ceiling(right - left), (int)Math.Ceiling(bottom - top));
            using (var surface = SKSurface.Create(info))
            using (var paint = new SKPaint())
            {
                paint.Color = ToSKColor(strokeColor == Color.Default ? StrokeColor : strokeColor);
                paint.StrokeWidth = StrokeWidth;
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeCap = SKStrokeCap.Round;
                paint.StrokeJoin = SKStrokeJoin.Round;
                paint.IsAntialias = true;

                var canvas = surface.Canvas;
                canvas.Clear(ToSKColor(fillColor));
                canvas.Translate(-left, -top);
                foreach (var stroke in strokes)
                {
                    var first = stroke[0];
                    if (stroke.Length == 1)
                    {
                        canvas.DrawPoint((float)first.X, (float)first.Y, paint);
                        continue;
                    }
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)first.X, (float)first.Y);
                        foreach (var point in stroke.Skip(1))
                        {
                            path.LineTo((float)point.X, (float)point.Y);
                        }
                        canvas.DrawPath(path, paint);
                    }
                }

                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 100))
                {
                    var stream = new MemoryStream();
                    data.SaveTo(stream);
                    stream.Position = 0;
                    return Task.FromResult<Stream>(stream);
                }
            }
        }

        private static BindableProperty ColorProperty(string name, Color defaultValue)
        {
            return BindableProperty.Create(name, typeof(Color), typeof(SignaturePadView), defaultValue);
        }

        // Color.Default carries -1 in every component; it becomes 0 (transparent).
        private static SKColor ToSKColor(Color color)
        {
            byte ToByte(double c) => (byte)Math.Round(Math.Max(0, Math.Min(1, c)) * 255);
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }
    }

    /// <summary>The pad's drawing surface: the device's touches become strokes here.</summary>
    public class SignaturePadCanvasView
    {
        /// <summary>
        /// Here SignaturePadCanvasView is a plain object that only holds the strokes given to
        /// AddStroke. In the library it is a Xamarin.Forms View that takes the touches itself.
        /// </summary>
        private readonly List<Point[]> strokes = new List<Point[]>();

        /// <summary>
        /// In this stub only the canvas raises StrokeCompleted and Cleared. The library's
        /// SignaturePadView also exposes both events on itself, and this view has neither.
        /// </summary>
        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        public IReadOnlyList<Point[]> Strokes => strokes;

        public IEnumerable<Point> Points => strokes.SelectMany(s => s).ToList();

        /// <summary>One finger stroke, as the device would report it; an empty one is ignored.</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points.ToArray();
            if (stroke.Length == 0)
            {
                return;
            }
            strokes.Add(stroke);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }
    }
}
