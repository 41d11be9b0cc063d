namespace DorteTec.Services.Interfaces
{
    /// <summary>Google sign-in of the platform.</summary>
    public interface IGoogleManager
    {
        void Login();
        void Logout();
    }
}
