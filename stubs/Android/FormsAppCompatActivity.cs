// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a
// Xamarin.Forms application. Loading the application starts it and puts it on the Screen; the
// activity's pause and resume reach the application's sleep and resume. A change of the device's
// theme reaches the application (RequestedThemeChanged) at once in the foreground, else on resume.
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        static FormsAppCompatActivity resumed;
        Application application;
        OSAppTheme theme;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            theme = Forms.RequestedTheme;
            resumed = this;
            Screen.Start(application, this);
            application.SendStart();
        }

        /// <summary>
        /// On the main thread, when the device's theme changes.
        /// </summary>
        internal static void OnThemeChanged()
        {
            resumed?.UpdateTheme();
        }

        void UpdateTheme()
        {
            if (application != null && theme != Forms.RequestedTheme)
            {
                theme = Forms.RequestedTheme;
                application.TriggerThemeChanged(new AppThemeChangedEventArgs(theme));
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            resumed = null;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            resumed = this;
            UpdateTheme();
            application?.SendResume();
        }
    }
}
