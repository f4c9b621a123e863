// Stands in for the clinic's web API, which cannot be had here: sign-in, the signed-in user, the
// activity log, the user's providers and clinics, and the app store page the update check reads.
using Infrastructure.Data.Models.Auth;
using SelleLio.Models;

namespace WebApi
{
    public static class AuthRoutes
    {
        public static void Map(WebApplication app)
        {
            // Password sign-in; a user with two-factor also needs the code or an unused recovery code.
            app.MapPost("/auth/login", async (HttpContext context) =>
            {
                var request = await Wire.Read<AuthRequestModel>(context.Request);
                var store = WebApiServer.Store;
                var user = CheckPassword(store, request);
                if (user == null)
                {
                    return Wire.Error(401, "Wrong user name or password");
                }
                if (user.HasTwoFactor)
                {
                    lock (store.Sync)
                    {
                        string recovery = request.TwoFactorRecoveryCode?.Trim();
                        if (request.TwoFactorCode?.Trim() == user.TwoFactorCode)
                        {
                        }
                        else if (!string.IsNullOrEmpty(recovery) && user.RecoveryCodes.Contains(recovery))
                        {
                            user.RecoveryCodes.Remove(recovery);
                        }
                        else
                        {
                            return Wire.Error(401, string.IsNullOrEmpty(request.TwoFactorCode) && string.IsNullOrEmpty(recovery)
                                ? "Two-factor code required" : "Wrong two-factor code");
                        }
                    }
                }
                StartSession(context, store, user);
                return Wire.Json("Success");
            });

            app.MapPost("/auth/two-factor/registration", async (HttpContext context) =>
            {
                var user = CheckPassword(WebApiServer.Store, await Wire.Read<AuthRequestModel>(context.Request));
                return user == null ? Wire.Error(401, "Wrong user name or password") : Wire.Json(user.HasTwoFactor);
            });

            // A mobile token for the signed-in user, kept so token-login can accept it later.
            app.MapPost("/auth/tokens", (HttpContext context) =>
            {
                if (!Enum.TryParse(context.Request.Query["tokenType"], true, out AuthTokenType type) || type != AuthTokenType.Mobile)
                {
                    return Wire.Error(400, "Unknown token type");
                }
                var store = WebApiServer.Store;
                string token = Store.NewSecret();
                lock (store.Sync)
                {
                    store.Tokens[token] = context.SignedIn().Id;
                }
                return Wire.Json(token);
            });

            app.MapPost("/auth/token-login", async (HttpContext context) =>
            {
                string token = null;
                try
                {
                    token = await Wire.Read<string>(context.Request);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
                var store = WebApiServer.Store;
                StoreUser user = null;
                lock (store.Sync)
                {
                    if (token != null && store.Tokens.TryGetValue(token, out int userId))
                    {
                        user = store.UserById(userId);
                    }
                }
                if (user == null)
                {
                    return Wire.Error(401, "Unknown token");
                }
                StartSession(context, store, user);
                return Wire.Json(new AuthRequestModel { UserId = user.UserName });
            });

            app.MapGet("/user", (HttpContext context) => Wire.Json(context.SignedIn().ToModel()));

            app.MapPost("/activity-log", async (HttpContext context) =>
            {
                var entry = await Wire.Read<ActivityLogModel>(context.Request);
                if (entry == null || string.IsNullOrEmpty(entry.ObjectName) || string.IsNullOrEmpty(entry.Action))
                {
                    return Wire.Error(400, "Activity needs an object name and an action");
                }
                var store = WebApiServer.Store;
                lock (store.Sync)
                {
                    entry.ActivityId = store.ActivityLog.Count + 1;
                    entry.UserId = context.SignedIn().Id;
                    entry.CreatedDate = DateTime.Now;
                    store.ActivityLog.Add(entry);
                }
                return Results.Ok();
            });

            app.MapGet("/user/providers", (HttpContext context) =>
                Wire.Json(WebApiServer.Store.ProvidersOf(context.SignedIn()).ToArray()));

            // The clinics the user works in; the first one is their primary clinic.
            app.MapGet("/user/clinics", (HttpContext context) =>
            {
                var user = context.SignedIn();
                return Wire.Json(WebApiServer.Store.ClinicsOf(user).Select((c, i) => new UserClinicModel
                {
                    ClinicId = c.ClinicId,
                    ClinicName = c.ClinicName,
                    UserId = user.Id,
                    IsPrimary = i == 0,
                }).ToList());
            });

            // The store's app page, in the markup UpdateCheckerDroid scrapes: the text between
            // "Current Version</div>" and the next "</span></div>", from its first digit 1-9.
            app.MapGet("/store/details", (HttpContext context) =>
            {
                string id = System.Net.WebUtility.HtmlEncode(context.Request.Query["id"].ToString());
                string version = System.Net.WebUtility.HtmlEncode(WebApiServer.Store.StoreVersion);
                return Results.Content(
                    "<!DOCTYPE html><html><head><title>" + id + "</title></head><body>" +
                    "<h1>" + id + "</h1><div><div><div>Updated</div><span><div><span>today</span></div></span></div>" +
                    "<div><div>Current Version</div><span><div><span>" + version + "</span></div></span></div></div>" +
                    "</body></html>", "text/html");
            });

            // Where the app's "forgot password" link leads.
            app.MapGet("/reset-password", () => Results.Content(
                "<!DOCTYPE html><html><head><title>Reset password</title></head><body><h1>Reset password</h1>" +
                "<p>Ask the clinic administrator to reset your password.</p></body></html>", "text/html"));
        }

        static StoreUser CheckPassword(Store store, AuthRequestModel request)
        {
            var user = store.FindUser(request?.UserId);
            return user != null && user.Password == request.Password ? user : null;
        }

        static void StartSession(HttpContext context, Store store, StoreUser user)
        {
            context.Response.Cookies.Append(WebApiServer.SessionCookie, store.OpenSession(user),
                new CookieOptions { Path = "/", HttpOnly = true, SameSite = SameSiteMode.Lax });
        }
    }
}
