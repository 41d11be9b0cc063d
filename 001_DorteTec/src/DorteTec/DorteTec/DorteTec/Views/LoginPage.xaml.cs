/*
 * Serves as the view for signing in, registering and changing a password, forwarding every button
 * tap and entry edit to a login controller. The controller comes from the factory, chosen by
 * whether the app runs as the Manager version, and is registered with the Firebase auth object.
 * The parameterless constructor calls Init. The credential constructor skips Init and starts a
 * persistent sign-in instead. Invoke and IsOnMainThread let callers run a delegate through the
 * page and check which thread they are on.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Enums;
using Xamarin.Essentials;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, IClienteLoginPageView, IInvokable
    {
        /// <summary>
        /// Every handler below uses this field, so both constructors assign it straight after
        /// InitializeComponent, before any event can fire.
        /// </summary>
        public ILoginController _controller;

        /// <summary>
        /// Reads the Xamarin.Essentials MainThread flag, so it is true only when the caller is on
        /// the UI thread.
        /// </summary>
        public bool IsOnMainThread { get => MainThread.IsMainThread; }

        public LoginPage()
        {
            InitializeComponent();
            // GetController gets true only for the Manager app version and false for every other
            // version.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Manager)
            {
                _controller = ControllerFactory.Instance.GetController(this, true);
            }
            else 
            {
                _controller = ControllerFactory.Instance.GetController(this, false);
            }
            // The auth object gets the controller before Init runs.
            DorteTecModel.Instance.AuthFirebase.SetLoginController(_controller);
            _controller.Init();
        }

        /// <summary>
        /// Resumes a saved session: google wins over apple, and only when both are false are mail
        /// and password pushed in before BasePersistent; Init is not called here.
        /// </summary>
        public LoginPage(string mail, string password, bool google, bool apple)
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

            if (google)
            {
                _controller.GooglePersistent();
            }
            else if (apple)
            {
                _controller.ApplePersistent();
            }
            else
            {
                // Both values are set on the controller before BasePersistent is called.
                _controller.SetEmailLogin(mail);
                _controller.SetPasswordLogin(password);
                _controller.BasePersistent();
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page is not popped by default
        /// and navigation is left to the controller's Back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _controller.Back();
            return true;
        }

        /// <summary>
        /// Opens the privacy policy page outside the app; any exception from the launcher is caught
        /// and dropped, so a failed launch leaves the page as it is.
        /// </summary>
        async void Privacy(object sender, System.EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://www.iubenda.com/privacy-policy/12345678/full-legal");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same pattern as Privacy, for the terms and conditions page.
        /// </summary>
        async void TerminiECondizioni(object sender, System.EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://www.iubenda.com/termini-e-condizioni/12345678");
            }
            catch (Exception)
            {

            }
        }

        void Login(object sender, System.EventArgs e)
        {
            _controller.LoginWithMailAndPassword();
        }

        void SetCambiaPasswordTemplate(object sender, System.EventArgs e)
        {
            // Both arguments of ToModificaPassword are passed as null.
            _controller.ToModificaPassword(null, null);
        }

        void LoginGoogle(object sender, System.EventArgs e)
        {
            _controller.LoginGoogle();
        }

        void LoginApple(object sender, System.EventArgs e)
        {
            _controller.LoginApple();
        }

        void LoginFacebook(object sender, System.EventArgs e)
        {
            _controller.LoginFacebook();
        }

        void Register(object sender, System.EventArgs e)
        {
            _controller.Register();
        }

        void CambiaPassword(object sender, System.EventArgs e)
        {
            _controller.CambiaPassword();
        }

        void MailLoginEdit(object sender, System.EventArgs e)
        {
            // The cast throws InvalidCastException unless the handler is wired to an Entry; each
            // edit forwards the full current text to the controller.
            Entry e1 = (Entry)sender;
            _controller.SetEmailLogin(e1.Text);
        }

        void PasswordLoginEdit(object sender, System.EventArgs e)
        {
            Entry e1 = (Entry)sender;
            _controller.SetPasswordLogin(e1.Text);
        }

        void MailRegisterEdit(object sender, System.EventArgs e)
        {
            Entry e1 = (Entry)sender;
            _controller.SetEmailRegister(e1.Text);
        }

        void PasswordRegisterEdit(object sender, System.EventArgs e)
        {
            Entry e1 = (Entry)sender;
            _controller.SetPasswordRegister(e1.Text);
        }

        void ConfirmPasswordRegisterEdit(object sender, System.EventArgs e)
        {
            Entry e1 = (Entry)sender;
            _controller.SetConfirmPasswordRegister(e1.Text);
        }

        void MailCambiaPasswordEdit(object sender, System.EventArgs e)
        {
            Entry e1 = (Entry)sender;
            _controller.SetEmailCambiaPassword(e1.Text);
        }

        void ShowPasswordAccesso(object sender, EventArgs e)
        {
            _controller.ShowPasswordAccesso();
        }

        void ShowPasswordRegistrazione(object sender, EventArgs e)
        {
            _controller.ShowPasswordRegistrazione();
        }

        void ShowConfermaPasswordRegistrazione(object sender, EventArgs e)
        {
            _controller.ShowConfermaPasswordRegistrazione();
        }

        /// <summary>
        /// Calls the delegate synchronously with no arguments and returns its result; a delegate
        /// that needs parameters makes DynamicInvoke throw.
        /// </summary>
        public object Invoke(Delegate method)
        {
            return method.DynamicInvoke();
        }
    }
}
