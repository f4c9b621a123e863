using System.IO;
using SelleLio.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(SelleLio.Droid.DependencyServices.PhotoCacheDroid))]

namespace SelleLio.Droid.DependencyServices
{
	/// <summary>
	/// Android cache service.
	/// </summary>
    public class PhotoCacheDroid : IPhotoCache
    {
		/// <summary>
		/// Relative to the Personal folder; GetCachePath gives the full path.
		/// </summary>
		static string CachePath = "photos/patients";

		/// <summary>
		/// Initializes a new instance of the <see cref="T:SelleLio.Droid.DependencyServices.PhotoCacheDroid"/> class.
		/// </summary>
		public PhotoCacheDroid()
		{
			// Makes sure the folder exists before any read or write; calling it again when it
			// exists does nothing.
			Directory.CreateDirectory(GetCachePath());
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		/// <returns>The image.</returns>
		/// <param name="key">Key.</param>
        public byte[] GetImage(string key)
        {
			// The key is used as a file name as it is, so it must not hold path separators.
			var path = GetPhotoPath(key);
			try
			{
				return File.ReadAllBytes(path);
			}
			catch (System.Exception)
			{
			}

			// Missing or unreadable files give null, which callers treat as a cache miss.
			return null;         
        }

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="image">Image.</param>
		public void SaveImage(string key, byte[] image)
        {
			var path = GetPhotoPath(key);
			try
			{
				// Write errors are ignored, so a failed save simply leaves the photo uncached.
				File.WriteAllBytes(path, image);
			}
			catch (System.Exception)
			{
			}
        }

		/// <summary>
		/// Get the cache path.
		/// </summary>
		/// <returns>The cache path.</returns>
		static string GetCachePath() {
			return Path.Combine(System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), CachePath);
		}

		/// <summary>
		/// get the photo path.
		/// </summary>
		/// <returns>The photo path.</returns>
		/// <param name="key">Key.</param>
		static string GetPhotoPath (string key) {
			return Path.Combine(GetCachePath (), key);
		}

        public void Clear()
        {
            // Deletes the folder and everything in it, then makes it again, empty, so later saves
            // are kept.
            Directory.Delete(GetCachePath(), true);
            Directory.CreateDirectory(GetCachePath());
        }
    }
}
