/*
 * Declares what the administrator page asks of its controller: setup, copying a venue id,
 * searching by name and going back.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Administrator's console (AmministratorePage).</summary>
    public interface IAmministratoreController
    {
        void Init();
        void CopiaIDLocale(string id);
        void SearchByNomeAttività(string text);
        void OnBackPressed();
    }
}
