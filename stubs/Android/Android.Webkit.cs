// Stands in for Android.Webkit: the MIME type map (a small table of common document types) and
// the native web view.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf",
            ["txt"] = "text/plain",
            ["htm"] = "text/html",
            ["html"] = "text/html",
            ["rtf"] = "application/rtf",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
            ["gif"] = "image/gif",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>
        /// The extension of the last path segment, without the dot; "" when there is none.
        /// </summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            return System.IO.Path.GetExtension(url ?? string.Empty).TrimStart('.');
        }

        /// <summary>
        /// Null for an extension the map does not know.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension)
        {
            return types.TryGetValue((extension ?? string.Empty).ToLowerInvariant(), out var type) ? type : null;
        }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }
    }
}
