// Stands in for the Android host: it creates the app's MainActivity and brings it up as Android
// would, prints what is on screen, and stays up until its standard input ends. Each line typed
// prints the screen again if it changed.
using System;
using SelleLio.Droid;
using Xamarin.Forms.Platform.Android;

var activity = new MainActivity();
activity.Create(null);
Screen.WaitFor(page => true, TimeSpan.FromSeconds(10));

while (Console.ReadLine() != null)
{
    Screen.Refresh();
}
