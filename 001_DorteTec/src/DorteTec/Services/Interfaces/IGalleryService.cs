using System.Threading.Tasks;

namespace DorteTec.Services.Interfaces
{
    /// <summary>Saves an image to the device's gallery.</summary>
    public interface IGalleryService
    {
        Task<bool> SaveImageFromByte(byte[] imageBytes, string fileName);
    }
}
