namespace DorteTec.Services.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>Saves an image to the device's gallery.</summary>
    public interface IGalleryService
    {
        Task<bool> SaveImageFromByte(byte[] imageBytes, string fileName);
    }
}
