namespace DorteTec.Services.Interfaces
{
    /// <summary>
    /// How much an image is compressed by <see cref="IImageManager"/>.
    /// </summary>
    public enum QualityLevel
    {
        Low,
        Medium,
        MediumProfilePic,
        MediumWithoutResizing,
        High
    }
}
