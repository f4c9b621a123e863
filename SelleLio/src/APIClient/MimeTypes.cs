/*
 * Each factory pairs a media type with two functions, one turning a value into request HttpContent
 * and one reading reply HttpContent back into a value. The private MimeType class only stores
 * these three and calls the matching function on demand, so adding a media type means adding
 * another factory. The VoidType variants, Json() and None(), build no content and give a null
 * result without reading the reply. Text and Html differ only in their media type, as do Binary
 * and Jpeg.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SelleLio.APIClient
{
    /// <summary>
    /// The media types the services send and accept. JSON goes through JsonConvert, so the
    /// DefaultSettings set by PvWebApiClient apply.
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// The value becomes a UTF-8 JSON string body, and the whole reply is read as a string
        /// before it is deserialized to T. ConfigureAwait(false) lets that read resume off the
        /// caller's context, such as the UI thread.
        /// </summary>
        public static IMimeType<T> Json<T>() => new MimeType<T>("application/json",
            content => new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json"),
            async content => JsonConvert.DeserializeObject<T>(await content.ReadAsStringAsync().ConfigureAwait(false)));

        /// <summary>
        /// Asks for JSON but ignores the reply.
        /// </summary>
        public static IMimeType<VoidType> Json() => new MimeType<VoidType>("application/json", content => null, content => Task.FromResult<VoidType>(null));

        /// <summary>
        /// No Accept header, no body, and the reply is ignored.
        /// </summary>
        public static IMimeType<VoidType> None() => new MimeType<VoidType>(null, content => null, content => Task.FromResult<VoidType>(null));

        /// <summary>
        /// The string is sent as UTF-8 and the reply is returned as a string, unparsed.
        /// </summary>
        public static IMimeType<string> Text() => new MimeType<string>("text/plain",
            content => new StringContent(content, Encoding.UTF8, "text/plain"), content => content.ReadAsStringAsync());

        public static IMimeType<string> Html() => new MimeType<string>("text/html",
            content => new StringContent(content, Encoding.UTF8, "text/html"), content => content.ReadAsStringAsync());

        /// <summary>
        /// The bytes go out unchanged and the reply's raw bytes come back.
        /// </summary>
        public static IMimeType<byte[]> Binary() => new MimeType<byte[]>("application/octet-stream",
            content => new ByteArrayContent(content), content => content.ReadAsByteArrayAsync());

        public static IMimeType<byte[]> Jpeg() => new MimeType<byte[]>("image/jpeg",
            content => new ByteArrayContent(content), content => content.ReadAsByteArrayAsync());

        private class MimeType<T> : IMimeType<T>
        {
            private readonly Func<T, HttpContent> _build;
            private readonly Func<HttpContent, Task<T>> _extract;

            public MimeType(string mediaType, Func<T, HttpContent> build, Func<HttpContent, Task<T>> extract)
            {
                MediaType = mediaType;
                _build = build;
                _extract = extract;
            }

            /// <summary>
            /// This is null for None(), where no Accept header is set.
            /// </summary>
            public string MediaType { get; }

            /// <summary>
            /// The request body is null for the VoidType variants.
            /// </summary>
            public HttpContent BuildHttpContent(T content) => _build(content);

            public Task<T> ExtractContent(HttpContent content) => _extract(content);
        }
    }
}
