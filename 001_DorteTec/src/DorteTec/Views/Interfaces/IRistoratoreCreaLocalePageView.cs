namespace DorteTec.Views.Interfaces
{
    /// <summary>The venue creation page (RistoratoreCreaLocalePage).</summary>
    public interface IRistoratoreCreaLocalePageView
    {
    }
}
