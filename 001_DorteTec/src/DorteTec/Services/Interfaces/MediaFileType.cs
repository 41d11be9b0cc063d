namespace DorteTec.Services.Interfaces
{
    /// <summary>
    /// Kind of a media file taken or picked by the user.
    /// </summary>
    public enum MediaFileType
    {
        Image,
        Video
    }
}
