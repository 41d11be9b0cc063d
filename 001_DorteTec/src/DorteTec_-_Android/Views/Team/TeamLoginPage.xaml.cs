/*
 * A Xamarin.Forms login page that hands every user action to a login controller and holds no login
 * logic itself. Each constructor asks ControllerFactory for a controller, passing true when the
 * app runs as the Manager version and false otherwise. It then registers that controller with the
 * model's AuthFirebase object. After that, the default constructor calls Init, while the second
 * constructor resumes a stored Google, Apple or mail/password login. Event handlers forward button
 * taps and the current text of each entry field to the controller.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamLoginPage : ContentPage
    {
        /// <summary>
        /// Assigned in both constructors and used by every handler, so it must not be null once
        /// construction ends.
        /// </summary>
        public ILoginController _controller;

        #region costruttori

        // costruttore di default
        public TeamLoginPage()
        {
            InitializeComponent();


            // The Manager version gets the controller requested with true; every other AppVersion
            // value falls to the false branch.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Manager)
            {
                _controller = ControllerFactory.Instance.GetController(this, true);
            }
            else
            {
                _controller = ControllerFactory.Instance.GetController(this, false);
            }

            // Registered before Init or any login call, so the auth object is given this page's
            // controller before any login starts.
            DorteTecModel.Instance.AuthFirebase.SetLoginController(_controller);

            _controller.Init();
        }

        // costruttore con dati utili per il login
        public TeamLoginPage(string mail, string password, bool google, bool apple)
        {
            InitializeComponent();


            if (DorteTecModel.Instance.AppVersion == AppVersion.Manager)
            {
                _controller = ControllerFactory.Instance.GetController(this, true);
            }
            else
            {
                _controller = ControllerFactory.Instance.GetController(this, false);
            }

            DorteTecModel.Instance.AuthFirebase.SetLoginController(_controller);


            // Google is checked first, so if google and apple are both true only GooglePersistent
            // runs. In the Google and Apple paths, mail and password are ignored, and Init is not
            // called in any path of this constructor.
            if (google)
            {
                _controller.GooglePersistent();
                return;
            }

            if (apple)
            {
                _controller.ApplePersistent();

                return;
            }

            // Credentials are stored on the controller before BasePersistent is called.
            _controller.SetEmailLogin(mail);
            _controller.SetPasswordLogin(password);

            _controller.BasePersistent();
        }

        #endregion

        #region eventi

        protected override bool OnBackButtonPressed()
        {
            _controller.Back();

            // Returning true marks the back press as handled, so Xamarin.Forms skips its default
            // back navigation and leaves that to the controller.
            return true;
        }

        private async void Privacy(object sender, EventArgs e)
        {
            
        }

        private async void TerminiECondizioni(object sender, EventArgs e)
        {
            
        }

        private void Login(object sender, EventArgs e)
        {
            _controller.LoginWithMailAndPassword();
        }

        private void SetCambiaPasswordTemplate(object sender, EventArgs e)
        {
            // Both arguments are passed as null.
            _controller.ToModificaPassword(null, null);
        }

        private void LoginGoogle(object sender, EventArgs e)
        {
            _controller.LoginGoogle();
        }

        private void LoginApple(object sender, EventArgs e)
        {
            _controller.LoginApple();
        }

        private void LoginFacebook(object sender, EventArgs e)
        {
            _controller.LoginFacebook();
        }

        private void Register(object sender, EventArgs e)
        {
            _controller.Register();
        }

        private void CambiaPassword(object sender, EventArgs e)
        {
            _controller.CambiaPassword();
        }

        private void MailLoginEdit(object sender, EventArgs e)
        {
            // The cast assumes this handler is wired only to Entry controls; any other sender
            // throws InvalidCastException.
            Entry entry = (Entry)sender;

            // Each edit event sends the entry's whole current text, so the controller holds the
            // latest value rather than a diff.
            _controller.SetEmailLogin(entry.Text);
        }

        private void PasswordLoginEdit(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            _controller.SetPasswordLogin(entry.Text);
        }

        private void MailRegisterEdit(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            _controller.SetEmailRegister(entry.Text);
        }

        private void PasswordRegisterEdit(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            _controller.SetPasswordRegister(entry.Text);
        }

        private void ConfirmPasswordRegisterEdit(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            _controller.SetConfirmPasswordRegister(entry.Text);
        }

        private void MailCambiaPasswordEdit(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            _controller.SetEmailCambiaPassword(entry.Text);
        }

        private void ShowPasswordAccesso(object sender, EventArgs e)
        {
            _controller.ShowPasswordAccesso();
        }

        private void ShowPasswordRegistrazione(object sender, EventArgs e)
        {
            _controller.ShowPasswordRegistrazione();
        }

        private void ShowConfermaPasswordRegistrazione(object sender, EventArgs e)
        {
            _controller.ShowConfermaPasswordRegistrazione();
        }

        #endregion
    }
}
