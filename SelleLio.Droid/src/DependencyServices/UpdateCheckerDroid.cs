/*
 * Compares the version listed on the store page with the installed one, and opens the app's store
 * listing. IsUpdateAvailable reads the package name and installed version, scrapes the store
 * version, and passes both to the inherited comparison; any exception gives false. GoToStore
 * reuses the package name saved by IsUpdateAvailable, so it needs that call to run first.
 */
using Plugin.CurrentActivity;
using SelleLio.Config;
using SelleLio.DependencyServices;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(SelleLio.Droid.DependencyServices.UpdateCheckerDroid))]

namespace SelleLio.Droid.DependencyServices
{
    public class UpdateCheckerDroid : UpdateChecker, IUpdateChecker
    {
        /// <summary>
        /// Set only by IsUpdateAvailable; while still null, GoToStore builds a link with an empty
        /// id.
        /// </summary>
        private string packageName;

        public override async Task<bool> IsUpdateAvailable()
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                packageName = context.PackageName;
                string storeVersion = await GetStoreVersion();
                string installedVersion = context.PackageManager.GetPackageInfo(packageName, 0).VersionName;

                return IsStoreVersionNewerThanInstalledVersion(storeVersion, installedVersion);
            }
            catch (System.Exception)
            { }

            return false;
        }

        /// <summary>
        /// Runs the blocking download on a worker thread and returns "" if the marker, the closing
        /// tags or a digit is missing, or if the request fails.
        /// </summary>
        private Task<string> GetStoreVersion()
        {
            return Task.Run(() =>
            {
                // The store page's address ships with the app's configuration.
                string url = Configuration.Instance.StorePageURI;

                try
                {
                    string html;
                    using (var client = new HttpClient())
                        html = client.GetStringAsync(url).GetAwaiter().GetResult();

                    string searchQuery = "Current Version</div>";
                    int pos1 = html.IndexOf(searchQuery);
                    if (pos1 == -1)
                        return "";
                    // Moves past the marker so the slice starts right after it.
                    pos1 += searchQuery.Length;

                    int pos2 = html.IndexOf("</span></div>", pos1);
                    if (pos2 == -1)
                        return "";

                    // For "Current Version</div><span>1.2.3</span></div>" the slice is
                    // "<span>1.2.3", and the first digit gives "1.2.3".
                    string versionHtml = html.Substring(pos1, pos2 - pos1);
                    // Skips to the first digit, so a version that starts with 0, such as "0.9", is
                    // kept whole.
                    char[] digits = "0123456789".ToCharArray();
                    int fromPos = versionHtml.IndexOfAny(digits);
                    if (fromPos == -1)
                        return "";

                    return versionHtml.Substring(fromPos);
                }
                catch(System.Exception)
                {
                    return "";
                }
            });
        }

        public override async Task GoToStore()
        {
            await Launcher.TryOpenAsync($"market://details?id={packageName}");
        }
    }
}
