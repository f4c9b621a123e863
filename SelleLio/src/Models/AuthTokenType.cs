/*
 * Two kinds of authentication token, numbered implicitly: AppStream 0 and Mobile 1.
 */
namespace SelleLio.Models
{
    public enum AuthTokenType
    {
        AppStream,
        Mobile
    }        
}
