namespace DorteTec.Views.Interfaces
{
    /// <summary>A page of the app that the model keeps a reference to.</summary>
    public interface IPage
    {
    }
}
