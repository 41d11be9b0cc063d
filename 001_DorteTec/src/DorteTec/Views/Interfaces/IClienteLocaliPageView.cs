namespace DorteTec.Views.Interfaces
{
    /// <summary>The venue search page (ClienteLocaliPage, TeamClienteLocaliPage).</summary>
    public interface IClienteLocaliPageView
    {
    }
}
