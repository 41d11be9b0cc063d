namespace DorteTec.Services.Interfaces
{
    /// <summary>Shares a media file to an Instagram story.</summary>
    public interface IInstagramService
    {
        void Share(string filePath, MediaFileType fileType);
    }
}
