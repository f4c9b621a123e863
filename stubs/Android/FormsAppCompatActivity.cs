// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a
// Xamarin.Forms application. Loading the application starts it and puts it on the Screen; the
// activity's pause and resume reach the application's sleep and resume.
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            Screen.Start(application);
            application.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            application?.SendResume();
        }
    }
}
