// Stands in for Xamarin.Forms.Forms.Init of the Android platform and the Export attributes that
// platform defines: Init installs the services Xamarin.Forms asks its platform for (main thread,
// timers, sizes, theme, device, saved properties) and registers the app's renderers, effects and
// dependency services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type element, Type renderer) : base(element, renderer)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type cell, Type renderer) : base(cell, renderer)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute
    {
        public ExportImageSourceHandlerAttribute(Type source, Type handler) : base(source, handler)
        {
        }
    }

    public static class Forms
    {
        static OSAppTheme requestedTheme = OSAppTheme.Light;

        /// <summary>
        /// The theme the device is set to; a test may change it, and the activity hears of it.
        /// </summary>
        public static OSAppTheme RequestedTheme
        {
            get => requestedTheme;
            set
            {
                requestedTheme = value;
                Looper.MainLooper.Post(_ => Platform.Android.FormsAppCompatActivity.OnThemeChanged(), null);
            }
        }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new StandInDeviceInfo();
            // This stub always sets the phone idiom; Xamarin.Forms on Android chooses phone or
            // tablet from the screen's width, so the idiom is never Tablet here.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            // Also reads [assembly: ExportEffect] and [assembly: Dependency] of every loaded assembly.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute), typeof(ExportImageSourceHandlerAttribute) });
        }

        class PlatformServices : IPlatformServices
        {
            static readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => Forms.RequestedTheme;

            public void BeginInvokeOnMainThread(Action action)
            {
                Looper.MainLooper.Post(_ => action(), null);
            }

            public Ticker CreateTicker()
            {
                return new StandInTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(uri, cancellationToken);
                    response.EnsureSuccessStatusCode();
                    return new MemoryStream(await response.Content.ReadAsByteArrayAsync());
                }
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // This stub throws; Xamarin.Forms on Android returns the app's isolated storage.
                throw new NotSupportedException("The stand-in platform keeps no application store.");
            }

            public void OpenUriAction(Uri uri)
            {
                // This stub only prints the uri; Xamarin.Forms on Android starts a view intent for
                // it.
                Console.WriteLine("Open uri: " + uri);
            }

            /// <summary>
            /// Calls back on the main thread every interval until the callback returns false.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(state =>
                {
                    bool again;
                    try
                    {
                        again = callback();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Timer callback failed: " + ex);
                        again = false;
                    }
                    lock (timers)
                    {
                        if (again)
                        {
                            timer.Change(interval, Timeout.InfiniteTimeSpan);
                        }
                        else
                        {
                            timers.Remove(timer);
                            timer.Dispose();
                        }
                    }
                }, null));
                lock (timers)
                {
                    timers.Add(timer);
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
            }

            public void QuitApplication()
            {
                Console.WriteLine("Quit application");
            }

            /// <summary>
            /// Nothing is drawn, so every native view measures the same.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Xamarin.Forms on Android measures the renderer's native view instead of
                // returning a fixed size.
                return new SizeRequest(new Size(100, 40));
            }
        }

        /// <summary>
        /// Signals animations about every 16 ms while any run.
        /// </summary>
        class StandInTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => SendSignals(), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// The sizes and scale are fixed in this stub; Xamarin.Forms reads them from the device's
        /// display.
        /// </summary>
        class StandInDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// Keeps Application.Properties when the app saves them, for as long as the process runs.
        /// </summary>
        class PropertyStore : IDeserializer
        {
            /// <summary>
            /// Xamarin.Forms on Android writes the properties to a file in isolated storage, so
            /// they outlast the process; this stub's map does not.
            /// </summary>
            static IDictionary<string, object> saved = new Dictionary<string, object>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                lock (saved)
                {
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (saved)
                {
                    saved.Clear();
                    foreach (var pair in properties)
                        saved[pair.Key] = pair.Value;
                }
                return Task.CompletedTask;
            }
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // This stub always returns an empty dictionary; Xamarin.Forms on Android fills it
                // with the Device.Styles entries, such as the title and body styles.
                return new ResourceDictionary();
            }
        }
    }
}
