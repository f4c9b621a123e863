using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using Prism;
using Prism.Ioc;
using SelleLio.DependencyServices;
using SelleLio.Droid.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SelleLio.Droid
{
    /// <summary>
    /// The app's start: Android creates this activity, which starts Xamarin.Forms and the app.
    /// </summary>
    [Activity(Name = "com.example.SelleLio.MainActivity", Label = "SelleLio", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            CrossCurrentActivity.Current.Init(this, bundle);
            Forms.Init(this, bundle);
            LoadApplication(new App(new AndroidInitializer()));
        }

        /// <summary>
        /// Every touch or key press counts as activity for the app's inactivity logout.
        /// </summary>
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            App.Instance.LastActivityTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Registers what the shared view models take in their constructors from this part.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IDocumentHelper, DocumentHelperDroid>();
        }
    }
}
