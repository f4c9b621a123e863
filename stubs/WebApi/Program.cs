// Stands in for the clinic's web API, which cannot be had here: the start of the server, the
// session check and the JSON helpers the routes share.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WebApi
{
    public static class Program
    {
        /// <summary>
        /// Serves on http://127.0.0.1:5080 (the address the app ships with), or on the URL given as
        /// the first argument, until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var app = WebApiServer.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
            Console.WriteLine("WebApi listening on " + WebApiServer.BaseAddress);
            app.WaitForShutdown();
        }
    }

    /// <summary>
    /// Starts the server in-process (for Program.Main and for tests). One server at a time: the
    /// routes read <see cref="Store"/>.
    /// </summary>
    public static class WebApiServer
    {
        /// <summary>
        /// What the server holds now; tests may read and change it.
        /// </summary>
        public static Store Store { get; private set; }

        /// <summary>
        /// The address actually bound, with a trailing slash, e.g. "http://127.0.0.1:41234/".
        /// </summary>
        public static string BaseAddress { get; private set; }

        public static WebApplication App { get; private set; }

        /// <summary>
        /// The seed.json beside this assembly, where the build copies it.
        /// </summary>
        public static string DefaultSeedPath => Path.Combine(Path.GetDirectoryName(typeof(WebApiServer).Assembly.Location), "seed.json");

        /// <summary>
        /// Builds and starts the server on <paramref name="url"/> (its port; 0 picks a free one;
        /// it listens on 127.0.0.1 only), seeded from <paramref name="seedPath"/> or seed.json.
        /// </summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            Store = Store.Load(seedPath ?? DefaultSeedPath);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(WebApiServer).Assembly.GetName().Name });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + new Uri(url).Port);
            var app = builder.Build();

            app.Use(ReportErrors);
            app.Use(RequireSession);
            AuthRoutes.Map(app);
            PatientRoutes.Map(app);
            AppointmentRoutes.Map(app);
            ScriptRoutes.Map(app);
            app.MapFallback((HttpContext context) => Wire.Error(404, "No such route: " + context.Request.Method + " " + context.Request.Path));

            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            BaseAddress = address.TrimEnd('/') + "/";
            App = app;
            return app;
        }

        /// <summary>
        /// Puts the store back as the seed has it (sessions and tokens included).
        /// </summary>
        public static void Reset(string seedPath = null) => Store = Store.Load(seedPath ?? DefaultSeedPath);

        public static void Stop()
        {
            App?.StopAsync().GetAwaiter().GetResult();
            App = null;
        }

        public const string SessionCookie = "PvSession";

        /// <summary>
        /// An unexpected failure answers 500 with its message as plain text (the app shows it).
        /// </summary>
        static async Task ReportErrors(HttpContext context, Func<Task> next)
        {
            Interlocked.Increment(ref answering);
            try
            {
                await next();
            }
            catch (Exception e) when (!context.Response.HasStarted)
            {
                context.Response.Clear();
                context.Response.StatusCode = e is BadHttpRequestException || e is Newtonsoft.Json.JsonException ? 400 : 500;
                context.Response.ContentType = "text/plain";
                await context.Response.WriteAsync(e is Newtonsoft.Json.JsonException ? "The request body is not valid: " + e.Message : e.Message);
            }
            finally
            {
                LastAnswered = DateTime.UtcNow;
                Interlocked.Decrement(ref answering);
            }
        }

        static int answering;

        /// <summary>
        /// Whether no request is being answered and none ended in the last <paramref name="span"/>: a test lets one app go quiet before starting the next.
        /// </summary>
        public static bool QuietFor(TimeSpan span) => answering == 0 && DateTime.UtcNow - LastAnswered > span;

        static DateTime LastAnswered;

        static readonly string[] OpenPaths = { "/auth/login", "/auth/token-login", "/auth/two-factor/registration", "/store/", "/reset-password" };

        /// <summary>
        /// Every route but sign-in and the store page needs the session cookie; without it: 401.
        /// </summary>
        static async Task RequireSession(HttpContext context, Func<Task> next)
        {
            string path = context.Request.Path.Value ?? "";
            if (!OpenPaths.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
            {
                var user = Store.SessionUser(context.Request.Cookies[SessionCookie]);
                if (user == null)
                {
                    context.Response.StatusCode = 401;
                    context.Response.ContentType = "text/plain";
                    await context.Response.WriteAsync("Not signed in");
                    return;
                }
                context.Items["user"] = user;
            }
            await next();
        }
    }

    /// <summary>
    /// Wire helpers: Newtonsoft with the app's models, PascalCase names, enums as names.
    /// </summary>
    public static class Wire
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
        };

        public static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value, Settings), "application/json");

        public static IResult Error(int status, string message) => Results.Text(message, "text/plain", statusCode: status);

        public static IResult NotFound(string what) => Error(404, what + " not found");

        public static async Task<T> Read<T>(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            string body = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(body) ? default : JsonConvert.DeserializeObject<T>(body, Settings);
        }

        public static async Task<string> ReadText(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// The signed-in user of this request (set by the session check).
        /// </summary>
        public static StoreUser SignedIn(this HttpContext context) => (StoreUser)context.Items["user"];

        public static bool Flag(this HttpRequest request, string name, bool fallback = false) =>
            bool.TryParse(request.Query[name], out bool value) ? value : fallback;

        public static int Int(this HttpRequest request, string name, int fallback = 0) =>
            int.TryParse(request.Query[name], out int value) ? value : fallback;
    }
}
