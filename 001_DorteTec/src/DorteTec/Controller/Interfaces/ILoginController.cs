/*
 * Declares the login controller. The page passes each entry's text through a Set method, so the
 * login, registration and password-change actions take no arguments and work on the values already
 * handed over. Separate methods exist per access method for persistence and login, and for each of
 * the three password fields' visibility.
 */
using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Login, registration and password reset (LoginPage, TeamLoginPage).</summary>
    public interface ILoginController
    {
        void Init();
        void Back();
        /// <summary>
        /// One Persistent method for each non-Undefined AccessMethod member: Base, Google and
        /// Apple.
        /// </summary>
        void BasePersistent();
        void GooglePersistent();
        void ApplePersistent();
        void LoginWithMailAndPassword();
        void LoginGoogle();
        void LoginApple();
        void LoginFacebook();
        void Register();
        void CambiaPassword();
        void ToModificaPassword(object sender, EventArgs e);
        void SetEmailLogin(string email);
        void SetPasswordLogin(string password);
        void SetEmailRegister(string email);
        void SetPasswordRegister(string password);
        void SetConfirmPasswordRegister(string password);
        void SetEmailCambiaPassword(string email);
        void ShowPasswordAccesso();
        void ShowPasswordRegistrazione();
        void ShowConfermaPasswordRegistrazione();
    }
}
