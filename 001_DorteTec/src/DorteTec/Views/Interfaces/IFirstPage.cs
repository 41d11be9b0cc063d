namespace DorteTec.Views.Interfaces
{
    /// <summary>The start page that logs the user in (FirstPage, TeamFirstPage).</summary>
    public interface IFirstPage
    {
        void Init(string mail, string password);
        void Init(string credentialsType);
        void RestartAfterFinishLocale();
        void RestartAfterLogout();
    }
}
