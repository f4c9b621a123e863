/*
 * Pairs a media type string with converting values of T to and from HttpContent.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace SelleLio.APIClient
{
    public interface IMimeType<T>
    {
        string MediaType { get; }
        HttpContent BuildHttpContent(T content);
        Task<T> ExtractContent(HttpContent content);
    }
}
