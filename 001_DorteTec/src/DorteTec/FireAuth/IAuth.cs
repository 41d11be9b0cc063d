/*
 * Declares the platform authentication that shared code calls. MainActivity registers
 * FirebaseAuthenticator for it through DependencyService. Most operations are asynchronous and
 * report success as a bool, while LoginWithEmailPassword yields a string. SetLoginController hands
 * the implementation the login controller.
 */
using System.Threading.Tasks;
using DorteTec.Controller.Interfaces;

namespace FireAuth
{
    /// <summary>Firebase authentication of the platform (e-mail and password, Google).</summary>
    public interface IAuth
    {
        Task<string> LoginWithEmailPassword(string email, string password);
        Task<bool> CreateUser(string email, string password, bool isRistoratore);
        Task<bool> SendPasswordResetEmail(string email);
        Task<bool> GoogleLogin(bool isPersistent);
        Task<bool> GoogleLogout();
        Task<bool> AppleLogin(bool isPersistent);
        Task<bool> RefreshToken();
        Task<bool> DeleteUser();
        string GetCredentialsUsername();
        string GetCredentialsName();
        string GetCredentialsSurname();
        void SetGoogleLoginIosLocker();
        void SetLoginController(ILoginController controller);
    }
}
