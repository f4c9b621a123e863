/*
 * Saves, reads and opens documents kept as files in a "documents" folder under the app's personal
 * folder. The constructor creates that folder, so later saves and loads that combine a file name
 * with it find the folder in place. Opening turns the file path into a content URI through a
 * FileProvider whose authority is the package name plus ".fileprovider", then starts a chooser for
 * a view intent.
 */
using Android.Content;
using Android.Net;
using Android.Webkit;
using AndroidX.Core.Content;
using SelleLio.DependencyServices;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(SelleLio.Droid.DependencyServices.DocumentHelperDroid))]

namespace SelleLio.Droid.DependencyServices
{
    public class DocumentHelperDroid : IDocumentHelper
    {
        private static string DocumentsPath = "documents";

        public DocumentHelperDroid()
        { 
            Directory.CreateDirectory(GetDocumentsPath());
        }

        static string GetDocumentsPath()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), DocumentsPath);
        }

        static string GetDocumentPath(string key)
        {
            return Path.Combine(GetDocumentsPath(), key);
        }

        /// <summary>
        /// Overwrites any file of the same name and returns the full path written.
        /// </summary>
        public string SaveData(string filename, byte[] content)
        {
            var path = GetDocumentPath(filename);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Reads the file back as text, not as the byte array that was saved.
        /// </summary>
        public string LoadData(string filename)
        {
            return File.ReadAllText(GetDocumentPath(filename));
        }

        public void OpenDocument(string filename)
        {
            var path = GetDocumentPath(filename);
            var file = new Java.IO.File(path);


            var context = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            string package = context.PackageName;

            Android.Net.Uri contentUri = FileProvider.GetUriForFile(context.ApplicationContext, package + ".fileprovider", file);

            Intent intent = new Intent(Intent.ActionView);

            // The MIME type comes from the path's extension, so "report.pdf" is looked up as
            // "pdf"; an unknown extension gives a null type.
            var extension = MimeTypeMap.GetFileExtensionFromUrl(path);
            var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

            intent.SetDataAndType(contentUri, mimeType);

            intent.SetFlags(ActivityFlags.NoHistory);
            // AddFlags keeps NoHistory, so the intent carries both flags.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // The chooser lets the user pick which installed app views the file.
            context.StartActivity(Intent.CreateChooser(intent, "Open with"));
        }
    }
}
