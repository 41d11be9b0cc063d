/*
 * Contract for the administrator login controller: Init prepares the page and OnBackPressed
 * handles back.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Administrator's login (AmministratoreLoginPage).</summary>
    public interface IAmministratoreLoginController
    {
        void Init();
        void OnBackPressed();
    }
}
