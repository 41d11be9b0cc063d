namespace DorteTec.Services.Interfaces
{
    /// <summary>
    /// Platform image compression (JPEG), with resizing for the lower quality levels.
    /// </summary>
    public interface IImageManager
    {
        byte[] Compress(byte[] imageData, QualityLevel compressionLevel);
    }
}
