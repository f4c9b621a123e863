// Stands in for Android.Graphics: colours, rectangles and drawables as plain values.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public class Rect
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public int Width()
        {
            return Right - Left;
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>
    /// A drawable made from a resource id, with a fixed intrinsic size of 48 by 48.
    /// </summary>
    public class Drawable
    {
        public Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }

        public Android.Graphics.Rect Bounds { get; } = new Android.Graphics.Rect(0, 0, 48, 48);
    }
}
