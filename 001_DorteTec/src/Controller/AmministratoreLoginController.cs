/*
 * Drives the administrator login page: Init wires the back button and the two login buttons, and
 * both buttons end in one Login routine. Login takes credentials from the form or from
 * SecureStorage, checks connectivity and authenticates through the model's AuthFirebase. On
 * success it saves the credentials and opens the administrator page modally. Load and ToForm swap
 * the loader and the form, and each exit path of Login calls ToForm. The _isPersistent flag,
 * shared by LoginPersistent and Login, decides where the credentials come from.
 */
using Newtonsoft.Json;
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class AmministratoreLoginController : IAmministratoreLoginController
    {
        private AmministratoreLoginPage _view;
        private string _uid;
        private string _mail;
        private string _password;
        /// <summary>
        /// Set only by LoginPersistent. While it is true, Login skips the entries and uses the
        /// stored _mail and _password. Each failure path resets it to false.
        /// </summary>
        private bool _isPersistent;

        public AmministratoreLoginController(AmministratoreLoginPage view)
        {
            _view = view;
        }

        public void Init()
        {
            _view.TopToolbar.indietroButton.Clicked += ButtonBack;
            // The menu is hidden, so only back navigation is available from the toolbar.
            _view.TopToolbar.menu.IsVisible = false;
            _view.loginButton.Clicked += Login;
            _view.loginPersistentButton.Clicked += LoginPersistent;
            ToForm();
        }

        private async void LoginPersistent(object sender, EventArgs e)
        {
            _isPersistent = true;
            // Reads the values ManageProperties saved after an earlier successful login. GetAsync
            // yields null for a key that was never set.
            _mail = await SecureStorage.GetAsync("Arthur");
            _password = await SecureStorage.GetAsync("Morgan");
            // Reuses the normal login path; Login does not read the null sender and args.
            Login(null, null);
        }

        private void ButtonBack(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        private async void Login(object sender, EventArgs e)
        {
            // Shows the loader and hides the form until one of the branches below calls ToForm.
            Load();
            _uid = string.Empty;
            if (!_isPersistent)
            {
                _mail = _view.mailEntry.Text;
                _password = _view.passwordEntry.Text;
            }

            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                ToForm();
                _isPersistent = false;
                await _view.DisplayAlert("Login fallito", "La connessione internet sembra non essere sufficiente per poter utilizzare il servizio.", "Ok");
                return;
            }

            try
            {
                // The branches below read the result this way: an empty string means wrong
                // credentials, the literal "mail" means an account not yet verified, and any other
                // value is the user id.
                _uid = await DorteTecModel.Instance.AuthFirebase.LoginWithEmailPassword(_mail, _password);
            }
            catch (Exception ex)
            {
                ToForm();
                _isPersistent = false;
                await _view.DisplayAlert("Login fallito", ex.Message, "Ok");
                return;
            }

            if (_uid == string.Empty)
            {
                ToForm();
                _isPersistent = false;
                await _view.DisplayAlert("Login fallito", "Credenziali errate.", "Ok");
            }
            else
            {
                if (_uid == "mail")
                {
                    ToForm();
                    _isPersistent = false;
                    await _view.DisplayAlert("Login fallito", "Prima di poter effettuare l'accesso con il tuo nuovo account, devi verificarlo tramite la mail che ti abbiamo inviato, contenente il relativo link.", "Ok");
                }
                else
                {
                    // The token is refreshed before the administrator check runs on the uid.
                    await DorteTecModel.Instance.AuthFirebase.RefreshToken();
                    if (_uid.LoginAmministratore())
                    {
                        ToForm();
                        // Saves mail and password for the persistent button. The call is not
                        // awaited, so the page push below can start while the writes are still
                        // pending.
                        ManageProperties(_mail, _password);
                        await _view.Navigation.PushModalAsync(new NavigationPage(new AmministratorePage()));
                    }
                    else
                    {
                        ToForm();
                        _isPersistent = false;
                        await _view.DisplayAlert("Login fallito", "Si è verificato un errore", "Ok");
                    }
                }
            }
        }

        private async void ManageProperties(string mail, string password)
        {
            // Uses the same two keys that LoginPersistent reads back.
            await SecureStorage.SetAsync("Arthur", mail);
            await SecureStorage.SetAsync("Morgan", password);
        }

        public void Load()
        {
            _view.loginLoader.IsVisible = true;
            _view.formStack.IsVisible = false;
        }

        public void ToForm()
        {
            _view.loginLoader.IsVisible = false;
            _view.formStack.IsVisible = true;
        }

        public async void OnBackPressed()
        {
            // Pops the top modal page from the view's navigation stack.
            await _view.Navigation.PopModalAsync();
        }

    }
}
