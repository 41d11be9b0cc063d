/*
 * Implements the shared FireAuth.IAuth contract on Android using the FirebaseAuth singleton. Email
 * sign-in and RefreshToken store the Firebase ID token in DorteTecModel.Instance.AuthToken, and
 * sign-in also stores the email. Google login goes through a GoogleManager kept in a field, so
 * GoogleLogout can only sign out the manager this instance created. Failures are reported as false
 * or an empty string rather than thrown, and the Apple and iOS-specific members do nothing on this
 * platform.
 */
using Android.Content;
using Firebase.Auth;
using Android.Gms.Extensions;
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Java.Lang;
using DorteTec.Services.Interfaces;
using DorteTec.Enums;

namespace DorteTec.Droid.Services
{
    public class FirebaseAuthenticator : FireAuth.IAuth
    {
        IAuthResult User;
        IGoogleManager _googleManager;
        public bool IsSignIn()
        {
            var Instance = FirebaseAuth.Instance;
            var user = Instance.CurrentUser;
            return user != null;
        }
        /// <summary>
        /// Returns true once the account is created and a verification email is requested; any
        /// exception, such as an already registered email, yields false.
        /// </summary>
        public async Task<bool> CreateUser(string email, string password, bool isRistoratore)
        {

            var auth = FirebaseAuth.Instance;
            try
            {
                using (IAuthResult data = await auth.CreateUserWithEmailAndPasswordAsync(email, password))
                using (var user = data.User)
                {
                    user.SendEmailVerification();
                }
            }
            catch(System.Exception)
            {
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Returns one of three kinds of string: the user's uid on success; "mail" when the email
        /// is unverified and the app version is not Ristoratore, in which case a fresh verification
        /// email is sent and no token is stored; or an empty string on any exception. Callers must
        /// tell these apart by value.
        /// </summary>
        public async Task<string> LoginWithEmailPassword(string email, string password)
        {
            try
            {
                var mAuth = FirebaseAuth.Instance;
                User = await mAuth.SignInWithEmailAndPasswordAsync(email, password);
                if (!User.User.IsEmailVerified && DorteTecModel.Instance.AppVersion != Enums.AppVersion.Ristoratore)
                {
                    await User.User.SendEmailVerification();
                    Debug.WriteLine("email non validata");
                    return "mail";
                }
                else
                {
                    // Passing false returns the cached ID token unless it has expired, instead of
                    // forcing a new one.
                    GetTokenResult tr = (GetTokenResult)await User.User.GetIdToken(false);
                    DorteTecModel.Instance.AuthToken = tr.Token;
                    DorteTecModel.Instance.Email = User.User.Email;
                    return User.User.Uid;
                }
            }
            catch (System.Exception e)
            {
                Debug.WriteLine("errore email " + e);
                return string.Empty;
            }
        }
        public async Task<bool> SendPasswordResetEmail(string email)
        {
            try
            {
                await FirebaseAuth.Instance.SendPasswordResetEmail(email);
                return await Task<bool>.FromResult(true);
            }
            catch (System.Exception)
            {
                return await Task<bool>.FromResult(false);
            }
        }
        /// <summary>
        /// Returns true as soon as the sign-in screen is launched, so the outcome of sign-in is not
        /// known here.
        /// </summary>
        public async Task<bool> GoogleLogin(bool isPersistent)
        {
            _googleManager = new GoogleManager();
            _googleManager.Login();
            return true;
        }
        public async Task<bool> GoogleLogout()
        {
            // With no manager from an earlier GoogleLogin there is nothing to sign out, and the
            // method still reports true.
            if (_googleManager != null)
            {
                try
                {
                    _googleManager.Logout();
                }
                catch (System.Exception e)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns false when no user is signed in; otherwise it refreshes
        /// DorteTecModel.Instance.AuthToken from the current user.
        /// </summary>
        public async Task<bool> RefreshToken()
        {
            if(FirebaseAuth.Instance.CurrentUser!=null)
            {
                var result = (GetTokenResult)await FirebaseAuth.Instance.CurrentUser.GetIdToken(false);
                DorteTecModel.Instance.AuthToken = result.Token;
                return await Task<bool>.FromResult(true);
            }
            return await Task<bool>.FromResult(false);
        }
        /// <summary>
        /// Reauthenticates first only when both email and password are given, since Firebase can
        /// refuse deletion without a recent sign-in; a missing current user or any Firebase error
        /// returns false.
        /// </summary>
        public async Task<bool> DeleteUser(string email, string password)
        {
            try
            {
                var currentUser = FirebaseAuth.Instance.CurrentUser;
                if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password))
                    await currentUser.Reauthenticate(EmailAuthProvider.GetCredential(email, password));
                await currentUser.DeleteAsync();
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }
        public async Task<bool> DeleteUser()
        {
            try
            {
                await FirebaseAuth.Instance.CurrentUser.DeleteAsync();
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Held only in memory on this instance between SetCredentialsInfo and the getters below;
        /// nothing is persisted.
        /// </summary>
        string credentialsUsername;
        string credentialsName;
        string credentialsSurname;
        public void SetCredentialsInfo(string username, string name, string surname)
        {
            credentialsUsername = username;
            credentialsName = name;
            credentialsSurname = surname;
        }
        public string GetCredentialsUsername()
        {
            return credentialsUsername;
        }
        public string GetCredentialsName()
        {
            return credentialsName;
        }
        public string GetCredentialsSurname()
        {
            return credentialsSurname;
        }
        public void SetGoogleLoginIosLocker() { }
        public async Task<bool> AppleLogin(bool isPersistent) { return false; }

        public void SetLoginController(ILoginController controller)
        {
        }
    }
}
