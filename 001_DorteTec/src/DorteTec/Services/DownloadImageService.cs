using System.Net.Http;
using System.Threading.Tasks;

namespace DorteTec.Services
{
    /// <summary>
    /// Downloads a picture (a story's image URL) to save it in the gallery.
    /// </summary>
    public class DownloadImageService
    {
        static readonly HttpClient client = new HttpClient();

        public async Task<byte[]> DownloadImageAsync(string url)
        {
            return await client.GetByteArrayAsync(url);
        }
    }
}
