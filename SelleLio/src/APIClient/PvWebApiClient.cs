/*
 * Wraps one HttpClient that uses the custom header handler and a cookie container, so a server
 * session survives across calls until logout. Every public verb method funnels into the private
 * SendAsync, which builds a request against the configured base address, sends it, and turns the
 * response into a value or an exception. IMimeType objects decide both how a request body is
 * serialized and how a successful response body is read back. Logout rebuilds the client,
 * discarding the old cookies and therefore the session. Constructing an instance also replaces
 * Newtonsoft's process-wide default serializer settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using SelleLio.Config;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SelleLio.APIClient
{
    public class PvWebApiClient : IPvWebApiClient
    {
        /// <summary>
        /// Replaced wholesale by Initialize, so any code holding the old instance loses the session
        /// cookies.
        /// </summary>
        private HttpClient _httpClient;

        /// <summary>
        /// Assigning JsonConvert.DefaultSettings is global: every later JsonConvert call in the
        /// process, not only this client's, picks up the string-enum converter.
        /// </summary>
        public PvWebApiClient()
        {
            Initialize();

            // Configure Newtonsoft defaults
            JsonConvert.DefaultSettings = BuildSerializerSettings;
        }

        // Add default Json settings for Newtonsoft (enums serialized as strings)
        private static JsonSerializerSettings BuildSerializerSettings()
        {
            // With the camel-case strategy, an enum member named PendingReview is written as
            // "pendingReview" instead of its numeric value.
            return new JsonSerializerSettings
            {
                Converters =
                {
                    new StringEnumConverter
                    {
                        NamingStrategy = new CamelCaseNamingStrategy()
                    }
                }
            };
        }

        private void Initialize()
        {
            // A fresh CookieContainer on each call is what makes Logout effective, since the
            // previous session cookie is not carried over.
            PvHttpClientHandler httpClientHandler = new PvHttpClientHandler
            {
                UseCookies = true, // Needed to maintain the session (with CookieContainer)
                CookieContainer = new CookieContainer(),
                AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
            };

            // The client replaced on logout is released with its handler and connections.
            _httpClient?.Dispose();
            _httpClient = new HttpClient(httpClientHandler);
            // Clearing the default Accept list means the only Accept header sent is the one
            // BuildRequest adds from the caller's mime type.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            // The configured URI must be absolute, or the Uri constructor throws and no client is
            // created.
            _httpClient.BaseAddress = new Uri(Configuration.Instance.APIServerURI, UriKind.Absolute);
        }

        public Task<bool> Logout()
        {
            Initialize();
            return Task.FromResult(true);
        }

        #region HTTP Methods

        public Task<R> GetAsync<R>(string url, IMimeType<R> mimeType, QueryParameters queryParameters = null)
        {
            // A GET carries no body, so the default VoidType content and the None mime type keep
            // BuildRequest from attaching content.
            return SendAsync<VoidType, R>(HttpMethod.Get, url, mimeType, default(VoidType), MimeTypes.None(), queryParameters);
        }

        public Task<R> PutAsync<C, R>(string path, IMimeType<R> accept, C content = default(C), IMimeType<C> contentType = null, QueryParameters queryParameters = null)
        {
            return SendAsync(HttpMethod.Put, path, accept, content, contentType, queryParameters);
        }

        public Task<R> PostAsync<R>(string url, IMimeType<R> accept, QueryParameters queryParameters = null)
        {
            return SendAsync<VoidType, R>(HttpMethod.Post, url, accept, default(VoidType), MimeTypes.None(), queryParameters);
        }

        public Task<R> PostAsync<C, R>(string url, IMimeType<R> accept, C content = default(C), IMimeType<C> contentType = null, QueryParameters queryParameters = null)
        {
            return SendAsync(HttpMethod.Post, url, accept, content, contentType, queryParameters);
        }

        public Task<R> DeleteAsync<R>(string path, IMimeType<R> accept, QueryParameters queryParameters = null)
        {
            return SendAsync<VoidType, R>(HttpMethod.Delete, path, accept, default(VoidType), MimeTypes.None(), queryParameters);
        }

        #endregion // HTTP Methods

        private async Task<R> SendAsync<C, R>(
            HttpMethod method,
            string path,
            IMimeType<R> accept,
            C content = default(C),
            IMimeType<C> contentType = null,
            QueryParameters queryParameters = null
        )
        {
            // Both the request and the response are disposed only after HandleResponseAsync has
            // finished reading the content, which is why the result is awaited inside the using
            // blocks.
            using (HttpRequestMessage request = BuildRequest<C, R>(method, path, content, contentType, accept, queryParameters))
            using (HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                return await HandleResponseAsync(response, accept).ConfigureAwait(false);
        }

        private HttpRequestMessage BuildRequest<C, R>(
            HttpMethod method,
            string path,
            C content = default(C),
            IMimeType<C> contentType = null,
            IMimeType<R> acceptType = null,
            QueryParameters queryParameters = null
        )
        {
            Uri requestUri = new Uri(_httpClient.BaseAddress, path + queryParameters?.QueryString);
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = requestUri,
                Method = method
            };

            if (acceptType != null && !string.IsNullOrWhiteSpace(acceptType.MediaType))
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(acceptType.MediaType));

            // A body is attached only when both the value and its mime type are given, so a
            // missing content type silently sends no body.
            if (content != null && contentType != null)
                request.Content = contentType.BuildHttpContent(content);

            return request;
        }

        private async Task<R> HandleResponseAsync<R>(HttpResponseMessage response, IMimeType<R> acceptType)
        {
            // Any 2xx status counts as success; the caller's mime type then decides how the body
            // is parsed into R.
            if (response.IsSuccessStatusCode)
            {
                return await acceptType.ExtractContent(response.Content).ConfigureAwait(false);
            }

            // A 401 gets a fixed message so callers can tell a lost session apart from other
            // failures, which carry the raw response body as their message.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Exception("AuthenticationLost, please re-login");
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
