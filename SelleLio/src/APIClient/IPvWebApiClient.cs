/*
 * Declares an asynchronous web API client in which every call takes an IMimeType for the response,
 * so the result type R follows from that argument. Request bodies are typed C and come with an
 * optional content type. Any call can append QueryParameters, and a Logout call reports its
 * outcome as a bool.
 */
using System.Threading.Tasks;

namespace SelleLio.APIClient
{
    public interface IPvWebApiClient
    {
        Task<bool> Logout();

        Task<R> GetAsync<R>(string url, IMimeType<R> mimeType, QueryParameters queryParameters = null);
        Task<R> PutAsync<C, R>(string path, IMimeType<R> accept, C content = default, IMimeType<C> contentType = null, QueryParameters queryParameters = null);
        /// <summary>
        /// This PostAsync overload sends no body. The generic overload below adds one.
        /// </summary>
        Task<R> PostAsync<R>(string url, IMimeType<R> accept, QueryParameters queryParameters = null);
        Task<R> PostAsync<C, R>(string url, IMimeType<R> accept, C content = default, IMimeType<C> contentType = null, QueryParameters queryParameters = null);
        Task<R> DeleteAsync<R>(string path, IMimeType<R> accept, QueryParameters queryParameters = null);
    }
}
