/*
 * Adds three default headers (origin, local time zone and application name) to every request sent
 * through this handler, just before passing it down the normal HTTP pipeline. A header is added
 * only when the request does not already carry it, so a caller can override any of them per
 * request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SelleLio.APIClient
{
    public class PvHttpClientHandler : HttpClientHandler
    {
        const string OriginHeaderName = "Origin";
        const string OriginHeaderValue = "http://mobile-app.example";

        const string TimeZoneHeaderName = "X-TimeZone";

        const string ApplicationHeaderName = "X-Application";
        const string ApplicationHeaderValue = "PVMobile";

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!request.Headers.Contains(OriginHeaderName))
            {
                request.Headers.Add(OriginHeaderName, OriginHeaderValue);
            }
            if (!request.Headers.Contains(TimeZoneHeaderName))
            {
                // TimeZoneInfo.ToString returns the zone's display name, so the server receives a
                // human-readable label rather than an IANA or Windows zone identifier.
                request.Headers.Add(TimeZoneHeaderName, System.TimeZoneInfo.Local.ToString());
            }
            if (!request.Headers.Contains(ApplicationHeaderName))
            {
                request.Headers.Add(ApplicationHeaderName, ApplicationHeaderValue);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
