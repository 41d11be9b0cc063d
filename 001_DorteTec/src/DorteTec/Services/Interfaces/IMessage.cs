namespace DorteTec.Services.Interfaces
{
    /// <summary>
    /// Short platform notice (a toast) shown over the current page.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);

        void ShortAlert(string message);
    }
}
