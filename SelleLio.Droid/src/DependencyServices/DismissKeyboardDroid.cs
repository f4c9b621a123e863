/*
 * Hides the soft keyboard for whichever activity is current, as the Android side of the
 * IDismissKeyboard dependency service. The window token comes from the focused view if there is
 * one, and is null otherwise.
 */
using Android.Views.InputMethods;
using SelleLio.DependencyServices;
using Plugin.CurrentActivity;
using static Android.Views.InputMethods.InputMethodManager;

[assembly: Xamarin.Forms.Dependency(typeof(SelleLio.Droid.DependencyServices.DismissKeyboardDroid))]

namespace SelleLio.Droid.DependencyServices
{
    public class DismissKeyboardDroid : IDismissKeyboard
    {
        public void DismissKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;

            InputMethodManager inputMethodManager = FromContext(activity.ApplicationContext);
            // With no focused view, the token stays null and is still passed to
            // HideSoftInputFromWindow.
            var token = activity.CurrentFocus == null ? null : activity.CurrentFocus.WindowToken;

            inputMethodManager.HideSoftInputFromWindow(token, 0);
        }
    }
}
