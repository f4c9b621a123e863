/*
 * Reads a stream to its end asynchronously and returns every byte as one array.
 */
using System.IO;
using System.Threading.Tasks;

namespace SelleLio.Helpers
{
    public static class ImageConverter
    {
        /// <summary>
        /// Convert image to byte array
        /// </summary>
        /// <returns>byte array</returns>
        public static async Task<byte[]> ReadFully(Stream input)
        {
            byte[] buffer = new byte[16384];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Copies in 16 KB chunks until ReadAsync returns 0 at end of stream, starting from
                // the stream's current position and leaving it open.
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
