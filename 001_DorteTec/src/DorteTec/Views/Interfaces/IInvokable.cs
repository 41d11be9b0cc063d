namespace DorteTec.Views.Interfaces
{
    /// <summary>A view whose controller runs UI work on the main thread (see Invoker).</summary>
    public interface IInvokable
    {
        bool IsOnMainThread { get; }
    }
}
