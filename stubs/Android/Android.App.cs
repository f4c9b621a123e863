// Stands in for Android.App: the activity an app starts from, the attribute that declares it and
// the application context. Android drives an activity's life on its main thread; here Create, Pause
// and Resume do.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        /// <summary>
        /// What Android does to bring the activity up: it calls OnCreate on the main thread.
        /// </summary>
        public void Create(Bundle savedInstanceState)
        {
            Looper.MainLooper.Send(_ => OnCreate(savedInstanceState), null);
        }

        /// <summary>
        /// What Android does when the activity leaves the foreground.
        /// </summary>
        public void Pause()
        {
            Looper.MainLooper.Send(_ => OnPause(), null);
        }

        /// <summary>
        /// What Android does when the activity comes back to the foreground.
        /// </summary>
        public void Resume()
        {
            Looper.MainLooper.Send(_ => OnResume(), null);
        }

        /// <summary>
        /// Nothing holds the input focus on the stand-in screen.
        /// </summary>
        public View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnUserInteraction()
        {
        }
    }

    public class Application : Context
    {
    }
}
