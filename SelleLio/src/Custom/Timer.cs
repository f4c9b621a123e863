/*
 * Wraps Device.StartTimer with a shared flag. Start sets the flag and schedules a repeating tick,
 * and Stop clears it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelleLio.Custom
{
    /// <summary>
    /// Runs the callback on the main thread every interval until stopped.
    /// </summary>
    public class Timer
    {
        private readonly TimeSpan _interval;
        private readonly Func<Task> _callback;
        private bool _running;

        public Timer(int intervalMilliseconds, Func<Task> callback)
        {
            _interval = TimeSpan.FromMilliseconds(intervalMilliseconds);
            _callback = callback;
        }

        public void Start()
        {
            _running = true;
            Device.StartTimer(_interval, () =>
            {
                if (_running)
                {
                    // The callback is not awaited by the tick, so a slow callback can overlap the
                    // next one.
                    Device.BeginInvokeOnMainThread(async () => await _callback());
                }
                // After Stop, the next tick returns false, which ends the platform timer. Calling
                // Start twice makes two timers that share one flag.
                return _running;
            });
        }

        public void Stop()
        {
            _running = false;
        }
    }
}
