// Stands in for Android.Content and Android.Content.PM: the context, intents and the package
// manager. Starting an activity is recorded and printed; the installed package is a settable value.
using System;
using System.Collections.Generic;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        static readonly PackageManager packageManager = new PackageManager();
        static Android.App.Application application;

        /// <summary>
        /// Every intent started through any context, in order.
        /// </summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        public string PackageName => PackageManager.InstalledPackageName;

        public PackageManager PackageManager => packageManager;

        public Context ApplicationContext => application ?? (application = new Android.App.Application());

        public void StartActivity(Intent intent)
        {
            StartedIntents.Add(intent);
            Console.WriteLine("StartActivity: " + intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoHistory = 0x40000000
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// For a chooser: the title it shows and the intent it offers apps for.
        /// </summary>
        public string ChooserTitle { get; private set; }
        public Intent Target { get; private set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser) { Target = target, ChooserTitle = title };
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public override string ToString()
        {
            if (Target != null)
                return $"Intent {{ act={Action} title=\"{ChooserTitle}\" target={Target} }}";
            return $"Intent {{ act={Action} dat={Data} typ={Type} flg={Flags} }}";
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// The package the manifest names (SelleLio.Droid/Properties/AndroidManifest.xml).
        /// </summary>
        public static string InstalledPackageName { get; set; } = "com.example.SelleLio";

        /// <summary>
        /// The version of the app installed on the device; a test may change it.
        /// </summary>
        public static string InstalledVersionName { get; set; } = "1.0";

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo { PackageName = packageName, VersionName = InstalledVersionName };
        }
    }
}
