// Stands in for the AndroidX pieces the app uses: FileProvider (hands out content:// uris) and
// the AppCompat toolbar.
using Android.Content;
using Android.Views;

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        /// <summary>
        /// content://authority/file-name.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse($"content://{authority}/{file.Name}");
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public int ContentInsetStart { get; set; }
        public int ContentInsetEnd { get; set; }
    }
}
