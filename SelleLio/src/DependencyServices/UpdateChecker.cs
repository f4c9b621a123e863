using System;
using System.Threading.Tasks;

namespace SelleLio.DependencyServices
{
    public abstract class UpdateChecker : IUpdateChecker
    {
        /// <summary>
		/// Opens the latest version of our application in the app store
		/// </summary>
		public abstract Task GoToStore();

        /// <summary>
        /// Checks whether or not an update is available, this is done by querying the application's current version from
        /// the app store and comparing it with the installed version
        /// </summary>
        /// <returns><c>true</c> if an update is available; otherwise, <c>false</c>.</returns>
		public abstract Task<bool> IsUpdateAvailable();

        /// <summary>
        /// Determines whether or not the version in store is newer than the current installed version
        /// </summary>
        /// <returns><c>true</c> if this instance is store version newer than installed version the specified versionInStore installedVersion; otherwise, <c>false</c>.</returns>
        /// <param name="versionInStore">Version in store.</param>
        /// <param name="installedVersion">Installed version.</param>
        protected bool IsStoreVersionNewerThanInstalledVersion(string versionInStore, string installedVersion)
        {
            int? installedMajorVersion = GetMajorVersion(installedVersion);
            int? installedMinorVersion = GetMinorVersion(installedVersion);
            // A missing patch number counts as 0, so "2.4" and "2.4.0" compare as equal.
            int installedPatchVersion = GetPatchVersion(installedVersion) ?? 0;

            int? storeMajorVersion = GetMajorVersion(versionInStore);
            int? storeMinorVersion = GetMinorVersion(versionInStore);
            int storePatchVersion = GetPatchVersion(versionInStore) ?? 0;

            // If either major or minor is missing or not numeric, no update is reported.
            if (!storeMajorVersion.HasValue || !storeMinorVersion.HasValue || !installedMajorVersion.HasValue || !installedMinorVersion.HasValue)
            {
                return false;
            }

            // Numbers are compared, not text. For example, store "2.10.0" against installed
            // "2.9.5" is newer because 10 > 9.
            if (storeMajorVersion > installedMajorVersion ||
               (storeMajorVersion == installedMajorVersion && storeMinorVersion > installedMinorVersion) ||
               (storeMajorVersion == installedMajorVersion && storeMinorVersion == installedMinorVersion && storePatchVersion > installedPatchVersion))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the major version based upon a version string e.g. 2.4.1, the major version is 2
        /// </summary>
        /// <returns>The major version.</returns>
        /// <param name="versionString">Version string.</param>
        private int? GetMajorVersion(string versionString) => GetNthComponentOfVersionString(versionString, 0);

        /// <summary>
        /// Gets the minor version based upon a version string e.g 2.4.1, the minor version is 4
        /// </summary>
        /// <returns>The minor version.</returns>
        /// <param name="versionString">Version string.</param>
        private int? GetMinorVersion(string versionString) => GetNthComponentOfVersionString(versionString, 1);

        /// <summary>
        /// Gets the patch version based upon a version string e.g. 2.4.1, the patch version is 1
        /// </summary>
        /// <returns>The patch version.</returns>
        /// <param name="versionString">Version string.</param>
        private int? GetPatchVersion(string versionString) => GetNthComponentOfVersionString(versionString, 2);

        /// <summary>
        /// Gets the nth component of version string separated by a '.'
        /// e.g. for versionString 2.4.1
        ///      n = 0 returns 2
        ///      n = 1 returns 4
        ///      n = 2 returns 1
        /// </summary>
        /// <returns>The nth component of version string.</returns>
        /// <param name="versionString">Version string.</param>
        /// <param name="n">N.</param>
        private int? GetNthComponentOfVersionString(string versionString, int n)
        {
            string[] components = versionString.Split('.');

            // A component that is missing or not numeric, such as "1-beta", gives null instead of
            // throwing.
            if (components.Length > n && int.TryParse(components[n], out int component))
            {
                return component;
            }

            return null;
        }
    }
}
