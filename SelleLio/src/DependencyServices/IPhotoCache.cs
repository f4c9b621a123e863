/*
 * Keyed store of image bytes, with lookup by key and a call to clear it.
 */
namespace SelleLio.DependencyServices
{
    public interface IPhotoCache
    {
        void SaveImage(string key, byte[] image);
        byte[] GetImage(string key);
        void Clear();
    }
}
