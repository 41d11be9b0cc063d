namespace DorteTec.Views.Interfaces
{
    /// <summary>The login page (LoginPage).</summary>
    public interface IClienteLoginPageView
    {
    }
}
