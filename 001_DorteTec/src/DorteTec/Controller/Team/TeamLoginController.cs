/*
 * Runs the sign-in page for one of two roles, chosen at construction: a cliente or a ristoratore.
 * The visibility methods switch between the form, the loader and the persistent panel, and between
 * the login, registration and password-reset tabs. Setters fill the credential fields before any
 * action method reads them. An email login stores the auth result in _uid. Login then checks _uid
 * for failure values, refreshes the token and hands off to LoginCliente or LoginRistoratore, which
 * load the profile, record the access and replace the main page or push a modal page. Failures
 * show an alert, pop the modal and re-initialise FirstPage when it is set.
 */
using FireAuth;
using Newtonsoft.Json;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Team;
using DorteTec.Views.Utils;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DorteTec.Models;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DorteTec.Database.Model;
using DorteTec.Database.Models;
using DorteTec.Enums;
using DorteTec.Controller.Interfaces;

namespace DorteTec.Controller.Team
{
    /// <summary>
    /// All flows share the field state below, so the order of setter calls and actions matters.
    /// _isPersistent decides whether the visible form is touched during login.
    /// </summary>
    public class TeamLoginController : ILoginController

    
    {
        private TeamLoginPage _view;
        /// <summary>
        /// Cleared before each email login. Login treats the empty string as a failed sign-in and
        /// the literal "mail" as an unverified address; any other value is used as the user id.
        /// </summary>
        private string _uid;
        /// <summary>
        /// Set through SetEmailLogin, which trims it, and SetPasswordLogin, which keeps it as
        /// typed. The login flows read them, and ManageProperties persists them.
        /// </summary>
        private string _mailLogin;
        private string _passwordLogin;
        /// <summary>
        /// Compared and checked only by Register and ValidatePassword; they are never persisted.
        /// </summary>
        private string _mailRegister;
        private string _passwordRegister;
        private string _confirmPasswordRegister;
        private string _mailCambiaPassword;
        /// <summary>
        /// Fixed for the controller's lifetime. It picks the header label, the LoginRistoratore or
        /// LoginCliente branch, and the role flag passed to CreateUser.
        /// </summary>
        private bool _isRistoratore;
        /// <summary>
        /// Only ToPersistent sets this to true and only Init sets it back to false. While it is
        /// true, LoginWithMailAndPassword leaves the layouts alone and retries when offline, and
        /// LoginCliente skips saving credentials.
        /// </summary>
        private bool _isPersistent;

        public TeamLoginController(TeamLoginPage view, bool isRistoratore)
        {
            _view = view;
            _isRistoratore = isRistoratore;
            // These platform-specific glyph strings are the same ones the Show* methods restore
            // when a field is hidden again, so the constructor and the toggles must change
            // together.
            _view.showPasswordClienteLogin.Text = Device.RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            _view.showPasswordClienteRegister.Text = Device.RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            _view.showConfermaPasswordClienteRegister.Text = Device.RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            // Only the login and registration switch buttons are subscribed here. The tab methods
            // keep the EventHandler signature so they can also be called directly with null
            // arguments.
            _view.switchToLoginButton.Clicked += ToLogin;
            _view.switchToRegistrazioneButton.Clicked += ToRegistrazione;
            if (_isRistoratore)
            {
                _view.accediregistratiLabel.Text = DorteTec.Resources.Lang.LoginAsManager;
            }
            else
            {
                _view.accediregistratiLabel.Text = DorteTec.Resources.Lang.LoginAsCliente;
            }
            DorteTecModel.Instance.AuthFirebase.SetGoogleLoginIosLocker();
        }

        private void IndietroButton_Clicked(object sender, EventArgs e)
        {
            Back();
        }

        public void Back()
        {
            IsPersistent();
        }

        /// <summary>
        /// Resets the page to the form on the login tab. A pending GoogleLoginError from the model
        /// is shown once and then cleared, so the next Init does not show it again.
        /// </summary>
        public async void Init()
        {
            _isPersistent = false;
            ToForm();
            ToLogin(null, null);
            if(!string.IsNullOrWhiteSpace(DorteTecModel.Instance.GoogleLoginError))
            {
                await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Ok");
                DorteTecModel.Instance.GoogleLoginError = "";
            }
        }

        /// <summary>
        /// ToPersistent must run first, because LoginWithMailAndPassword reads _isPersistent to
        /// decide whether to touch the form. The login uses whatever credentials are already in the
        /// fields.
        /// </summary>
        public void BasePersistent()
        {
            ToPersistent();
            LoginWithMailAndPassword();
        }

        public async void GooglePersistent()
        {
        }

        public async void ApplePersistent()
        {
        }

        /// <summary>
        /// Each of these four layout methods sets loginLoader, LoginLayout and
        /// persistentLoginLayout together. Every one except ToIosFirstAccessGoogle leaves exactly
        /// one of them visible; ToIosFirstAccessGoogle hides all three.
        /// </summary>
        public void ToPersistent()
        {
            _isPersistent = true;
            _view.loginLoader.IsVisible = false;
            _view.LoginLayout.IsVisible = false;
            _view.persistentLoginLayout.IsVisible = true;
        }

        public void ToLoad()
        {
            _view.loginLoader.IsVisible = true;
            _view.LoginLayout.IsVisible = false;
            _view.persistentLoginLayout.IsVisible = false;
        }

        public void ToIosFirstAccessGoogle()
        {
            _view.loginLoader.IsVisible = false;
            _view.LoginLayout.IsVisible = false;
            _view.persistentLoginLayout.IsVisible = false;
        }

        public void ToForm()
        {
            _view.loginLoader.IsVisible = false;
            _view.LoginLayout.IsVisible = true;
            _view.persistentLoginLayout.IsVisible = false;
        }

        /// <summary>
        /// The tab methods show one of accediLayout, registratiLayout and cambiaPasswordLayout.
        /// ToModificaPassword also hides both switch underlines, because the reset panel has no tab
        /// of its own.
        /// </summary>
        public void ToLogin(object sender, EventArgs e)
        {
            _view.switchToLoginLine.IsVisible = true;
            _view.switchToRegistrazioneLine.IsVisible = false;

            _view.accediLayout.IsVisible = true;
            _view.registratiLayout.IsVisible = false;
            _view.cambiaPasswordLayout.IsVisible = false;
        }

        public void ToRegistrazione(object sender, EventArgs e)
        {
            _view.switchToLoginLine.IsVisible = false;
            _view.switchToRegistrazioneLine.IsVisible = true;

            _view.accediLayout.IsVisible = false;
            _view.registratiLayout.IsVisible = true;
            _view.cambiaPasswordLayout.IsVisible = false;
        }

        public void ToModificaPassword(object sender, EventArgs e)
        {
            _view.switchToLoginLine.IsVisible = false;
            _view.switchToRegistrazioneLine.IsVisible = false;

            _view.accediLayout.IsVisible = false;
            _view.registratiLayout.IsVisible = false;
            _view.cambiaPasswordLayout.IsVisible = true;
        }

        /// <summary>
        /// Only the success path reaches Login(); both the offline branch and the catch branch
        /// return early. In form mode the form is swapped for the loader first. Resetting _uid here
        /// keeps a value from an earlier attempt from passing Login's checks.
        /// </summary>
        public async void LoginWithMailAndPassword()
        {
            try
            {
                if (!_isPersistent)
                {
                    _view.LoginLayout.IsVisible = false;
                    _view.loginLoader.IsVisible = true;
                }
                _uid = string.Empty;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    // In persistent mode there is no form to fall back to. The user can only
                    // confirm the alert, which starts a fresh login attempt, and this continues
                    // until connectivity returns.
                    if (_isPersistent)
                    {
                        await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.NoInternet, "Riprova");
                         LoginWithMailAndPassword();
                        return;
                    }
                    _view.LoginLayout.IsVisible = true;
                    _view.loginLoader.IsVisible = false;
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.NoInternet, "Ok");
                    return;
                }
                // The auth call runs in Task.Run so it does not run on the calling thread. _uid is
                // assigned inside the lambda and read by Login() only after the await completes.
                await Task.Run(async () =>
                {

                    _uid = await DorteTecModel.Instance.AuthFirebase.LoginWithEmailPassword(_mailLogin, _passwordLogin);
                });
            }
            catch (Exception)
            {
                // Xamarin.Forms returns true for the accept button ("Riprova"), which restarts the
                // whole login. Choosing "Esci" leaves the login modal and reinitialises FirstPage
                // with empty arguments.
                if (await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Riprova", "Esci"))
                {
                     LoginWithMailAndPassword();
                }
                else
                {
                    await _view.Navigation.PopModalAsync();
                    if (DorteTecModel.Instance.FirstPage != null)
                    {
                        DorteTecModel.Instance.FirstPage.Init("", "");
                    }
                }
                return;
            }
            Login();
        }

        /// <summary>
        /// Stores the credentials string, then runs Login on the current _uid. SetUid must
        /// therefore be called first, or Login sees the value left by the last attempt.
        /// </summary>
        public void LoginWithCredentials(string credentials)
        {
            ManagePropertiesCredentials(credentials);
            Login();
        }

        /// <summary>
        /// Worked case: _uid "" shows the wrong-credentials alert and _uid "mail" shows the
        /// verify-mail alert; both return to the login tab. Any other value refreshes the token
        /// before routing by role. An exception in these checks or in the refresh abandons the
        /// login and goes back to FirstPage.
        /// </summary>
        private async void Login()
        {
            try
            {
                if (_uid == string.Empty)
                {
                    ToForm();
                    ToLogin(null, null);
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.WrongCredentialsError, "Ok"); 
                    return;
                }

                if (_uid == "mail")
                {
                    ToForm();
                    ToLogin(null, null);
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.MailToVerifyError, "Ok"); 
                    return;
                }

                await DorteTecModel.Instance.AuthFirebase.RefreshToken();
            }
            catch (Exception)
            {
                await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Ok");
                await _view.Navigation.PopModalAsync();
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }
            if (_isRistoratore)
            {
                await LoginRistoratore();
            }
            else
            {
                await LoginCliente();
            }
        }

        /// <summary>
        /// In persistent mode the credentials came from storage, so they are not saved again. A
        /// true result records the access and opens the cliente navigation page. A false result
        /// takes one of the two branches below.
        /// </summary>
        private async Task LoginCliente()
        {
            try
            {
                if (!_isPersistent) ManagePropertiesCliente();
                bool result = false;
                await Task.Run(() =>
                {
                    result = _uid.LoginCliente();
                });
                if (result)

                {
                    await Task.Run(() =>
                    {
                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiCliente(_uid);
                    });
                    Application.Current.MainPage = new TeamClienteNavigationPage();
                }
                else
                {
                    // For this Apple status a placeholder profile is built locally and the app
                    // goes straight to the cliente page. No access is recorded and the
                    // registration page is not shown.
                    if (DorteTecModel.Instance.AppleLoginStatus == AppleLoginStatus.NoMail)
                    {
                        InitClienteFromIDApple();
                        Application.Current.MainPage = new TeamClienteNavigationPage();
                        return;
                    }
                    await Task.Run(() =>
                    {
                        // MettiPorco runs only while K is blank. After that the access is recorded
                        // and the user is sent to CompletaRegistrazionePage with the login mail.
                        if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.K)) DorteTecModel.Instance.DBUtenti.MettiPorco(_uid);
                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiCliente(_uid);
                    });
                    await _view.Navigation.PushModalAsync(new NavigationPage(new CompletaRegistrazionePage(_mailLogin, false)));
                }
            }
            catch (Exception)
            {
                await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Ok");
                // K is cleared on failure, so the next attempt runs MettiPorco again.
                DorteTecModel.Instance.K = "";
                await _view.Navigation.PopModalAsync();
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }
        }

        /// <summary>
        /// Replaces CurrentCliente rather than editing it, taking Id from the model's Uid instead
        /// of _uid. Every text field gets "-", except NomeUtente, which appends AppleLoginID; for
        /// example, ID "42" gives "UtenteApple42".
        /// </summary>
        private void InitClienteFromIDApple()
        {
            DorteTecModel.Instance.DBUtenti.CurrentCliente = new Cliente();
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Id = DorteTecModel.Instance.Uid;
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Email = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente = "UtenteApple" + DorteTecModel.Instance.AppleLoginID;
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Nome = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Cognome = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita = "-";
        }

        /// <summary>
        /// Unlike the cliente path, credentials are saved even in persistent mode. A locale is
        /// looked up only when PartitaIVA is not blank, using the ristoratore's Id, Nazione and
        /// Localita.
        /// </summary>
        private async Task LoginRistoratore()
        {
            try
            {
                ManagePropertiesRistoratore();
                bool result = false;
                await Task.Run(() =>
                {
                    result = _uid.LoginRistoratore();
                });
                if (result)
                {
                    ValidazioneLocale statoValidazione = null;
                    await Task.Run(() =>
                    {
                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiRistoratore(_uid);
                    });
                    if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.PartitaIVA))
                    {
                        await Task.Run(() =>
                        {
                            DorteTecModel.Instance.DBLocali.CurrentLocale = DorteTecModel.Instance.DBLocali.Get(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita);

                        });
                        if (DorteTecModel.Instance.DBLocali.CurrentLocale != null)
                        {
                            statoValidazione = null;
                            await Task.Run(() =>
                            {
                                statoValidazione = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(_uid);
                            });
                            // Routing by validation state: a verified record opens
                            // RistoratoreNavigationPage. An unverified record with a pending
                            // request waits in InAttesa; one without a pending request is refused
                            // and sent to RistoratoreValidationPage. No record at all creates a
                            // request, then waits.
                            if (statoValidazione != null && statoValidazione.Verified)
                            {
                                Application.Current.MainPage = new RistoratoreNavigationPage();
                            }
                            else if (statoValidazione != null && !statoValidazione.Verified)
                            {
                                if (DorteTecModel.Instance.DBValidazioneLocali.GetToValidate(_uid) != null)
                                {
                                    InAttesa();
                                }
                                else
                                {
                                    await _view.DisplayAlert(DorteTec.Resources.Lang.Warning, DorteTec.Resources.Lang.RefusedLocaleError, "Ok");
                                    await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(_uid)));
                                }
                            }
                            else
                            {
                                DorteTecModel.Instance.DBValidazioneLocali.CreateToValidate(_uid);
                                InAttesa();
                            }
                        }
                        else
                        {
                            
                            // Without a locale, the refused warning appears only for an existing
                            // unverified record, but RistoratoreValidationPage is pushed in every
                            // case.
                            await Task.Run(() =>
                            {
                                statoValidazione = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(_uid);
                            });
                            if (statoValidazione != null && !statoValidazione.Verified)
                            {
                                await _view.DisplayAlert(DorteTec.Resources.Lang.Warning, DorteTec.Resources.Lang.RefusedLocaleError, "Ok");
                            }
                            await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(_uid)));
                        }
                    }
                    else
                    {
                        await Task.Run(() =>
                        {
                            statoValidazione = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(_uid);
                        });
                        if (statoValidazione != null && !statoValidazione.Verified)
                        {
                            await _view.DisplayAlert(DorteTec.Resources.Lang.Warning, DorteTec.Resources.Lang.RefusedLocaleError, "Ok");
                        }
                        await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(_uid)));
                    }
                }
                else
                {
                    // No ristoratore record was found, so a minimal one is created with the
                    // model's Uid, the login mail and Localita "Genova". LoginRistoratore is then
                    // re-entered so the new record goes through the same routing.
                    await Task.Run(() =>
                    {
                        if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.K)) DorteTecModel.Instance.DBUtenti.MettiPorco(_uid);
                        DorteTecModel.Instance.DBUtenti.CreateRistoratore(new Ristoratore { Id = DorteTecModel.Instance.Uid, Email = _mailLogin, Localita = "Genova" });
                    });
                    await LoginRistoratore();
                }
            }
            catch (Exception)
            {
                await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Ok");
                await _view.Navigation.PopModalAsync();
                DorteTecModel.Instance.K = "";
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }
        }

        public async void LoginGoogle()
        {
        }

        public async void LoginApple()
        {
        }

        public void LoginFacebook()
        {
        }

        /// <summary>
        /// The loader is shown first, and every exit path restores the form. The mismatch check
        /// runs before the strength check, so mismatched passwords always get the mismatch alert.
        /// If both fields are null they compare equal, and ValidatePassword's Regex.IsMatch throws,
        /// which ends in the generic error alert.
        /// </summary>
        public async void Register()
        {
            try
            {
                ToLoad();
                if (_passwordRegister != _confirmPasswordRegister)
                {
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.PasswordsMismatchError, "Ok");
                    ToForm();
                    ToRegistrazione(null, null);
                    return;
                }
                if (!ValidatePassword())
                {
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.PasswordConstraints, "Ok");
                    ToForm();
                    ToRegistrazione(null, null);
                    return;
                }
                // On success the user returns to the login tab. The account must still be verified
                // by mail, which Login reports as the "mail" value. On failure the registration
                // tab stays open so the fields can be corrected.
                if (await DorteTecModel.Instance.AuthFirebase.CreateUser(_mailRegister, _passwordRegister, _isRistoratore))
                {
                    await _view.DisplayAlert(DorteTec.Resources.Lang.SuccessfulRegistration, DorteTec.Resources.Lang.MailToVerify, "Ok");
                    ToForm();
                    ToLogin(null, null);
                }
                else
                {
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.RegistrationServerError, "Ok");
                    ToForm();
                    ToRegistrazione(null, null);
                }
            }
            catch (Exception)
            {
                await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Ok");
                _view.LoginLayout.IsVisible = true;
                _view.loginLoader.IsVisible = false;
                return;
            }
        }

        /// <summary>
        /// Each pattern may match anywhere in the string. ".{8,}" needs eight characters other than
        /// newlines. For example, "Password1" has a digit, an uppercase P and 9 characters, so it
        /// passes; "password1" fails because it has no uppercase letter.
        /// </summary>
        bool ValidatePassword()
        {
            Regex hasNumber = new Regex(@"[0-9]+");
            Regex hasUpperChar = new Regex(@"[A-Z]+");
            Regex hasMinimum8Chars = new Regex(@".{8,}");

            bool isValidated = hasNumber.IsMatch(_passwordRegister) && hasUpperChar.IsMatch(_passwordRegister) && hasMinimum8Chars.IsMatch(_passwordRegister);

            return isValidated;
        }

        /// <summary>
        /// Uses the IAuth service from DependencyService rather than the model's AuthFirebase.
        /// Success, a false result and an exception all end on the login tab, because ToForm and
        /// ToLogin sit after the try/catch.
        /// </summary>
        public async void CambiaPassword()
        {
            ToLoad();
            try
            {
                if (await DependencyService.Get<IAuth>().SendPasswordResetEmail(_mailCambiaPassword))
                {
                    await _view.DisplayAlert(DorteTec.Resources.Lang.ChangePassword, DorteTec.Resources.Lang.ChangePasswordMail, "Ok");
                }
                else
                {
                    await _view.DisplayAlert(DorteTec.Resources.Lang.Error, DorteTec.Resources.Lang.WrongMailError, "Ok");
                }
            }
            catch (Exception)
            {
                await _view.DisplayAlert(DorteTec.Resources.Lang.Error, $"", "Ok");
            }
            
            ToForm();
            ToLogin(null, null);
        }

        /// <summary>
        /// Credentials are saved only when both the mail and the password are non-blank. This
        /// leaves stored values unchanged for logins that did not fill these fields.
        /// </summary>
        private async void ManagePropertiesRistoratore()
        {
            if (!string.IsNullOrWhiteSpace(_mailLogin) && !string.IsNullOrWhiteSpace(_passwordLogin))
            {
                ManageProperties();
                await Application.Current.SavePropertiesAsync();
            }
        }

        private async void ManagePropertiesCliente()
        {
            if (!string.IsNullOrWhiteSpace(_mailLogin) && !string.IsNullOrWhiteSpace(_passwordLogin))
            {
                ManageProperties();
                await Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Add throws on an existing key, so "Mail" is removed first. This method is async void,
        /// but the Properties edit runs before its first await, so the caller's SavePropertiesAsync
        /// already sees the new mail. The password goes to SecureStorage and never into Properties.
        /// </summary>
        private async void ManageProperties()
        {
            if (Application.Current.Properties.ContainsKey("Mail"))
                Application.Current.Properties.Remove("Mail");
            Application.Current.Properties.Add("Mail", _mailLogin);

            await SecureStorage.SetAsync("Password", _passwordLogin);
        }

        /// <summary>
        /// Uses the same remove-then-add pattern for the "Credentials" key, then persists
        /// Properties itself.
        /// </summary>
        private async void ManagePropertiesCredentials(string credential)
        {
            if (Application.Current.Properties.ContainsKey("Credentials"))
                Application.Current.Properties.Remove("Credentials");
            Application.Current.Properties.Add("Credentials", credential);

            await Application.Current.SavePropertiesAsync();
        }

        public void SetUid(string uid)
        {
            _uid = uid;
        }

        /// <summary>
        /// Emails are trimmed, which makes a null argument throw NullReferenceException. Passwords
        /// are stored as typed, so spaces count toward ValidatePassword's length.
        /// </summary>
        public void SetEmailLogin(string email)
        {
            _mailLogin = email.Trim();
        }

        public void SetPasswordLogin(string password)
        {
            _passwordLogin = password;
        }

        public void SetEmailRegister(string email)
        {
            _mailRegister = email.Trim();
        }

        public void SetPasswordRegister(string password)
        {
            _passwordRegister = password;
        }

        public void SetConfirmPasswordRegister(string password)
        {
            _confirmPasswordRegister = password;
        }

        public void SetEmailCambiaPassword(string email)
        {
            _mailCambiaPassword = email.Trim();
        }

        /// <summary>
        /// Each toggle flips IsPassword and sets the matching glyph. The hidden-state glyph is the
        /// same as the one set in the constructor, so the first tap reveals the text.
        /// </summary>
        public void ShowPasswordAccesso()
        {
            if (_view.passwordClienteEditorLogin.IsPassword)
            {
                _view.passwordClienteEditorLogin.IsPassword = false;
                _view.showPasswordClienteLogin.Text = Device.RuntimePlatform == "Android" ? "\uF070" : "\uE8F4";
            }
            else
            {
                _view.passwordClienteEditorLogin.IsPassword = true;
                _view.showPasswordClienteLogin.Text = Device.RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            }
        }

        public void ShowPasswordRegistrazione()
        {
            if (_view.passwordClienteEditorRegister.IsPassword)
            {
                _view.passwordClienteEditorRegister.IsPassword = false;
                _view.showPasswordClienteRegister.Text = Device.RuntimePlatform == "Android" ? "\uF070" : "\uE8F4";
            }
            else
            {
                _view.passwordClienteEditorRegister.IsPassword = true;
                _view.showPasswordClienteRegister.Text = Device.RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            }
        }

        public void ShowConfermaPasswordRegistrazione()
        {
            if (_view.confermaPasswordClienteEditorRegister.IsPassword)
            {
                _view.confermaPasswordClienteEditorRegister.IsPassword = false;
                _view.showConfermaPasswordClienteRegister.Text = Device.RuntimePlatform == "Android" ? "\uF070" : "\uE8F4";
            }
            else
            {
                _view.confermaPasswordClienteEditorRegister.IsPassword = true;
                _view.showConfermaPasswordClienteRegister.Text = Device.RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            }
        }

        /// <summary>
        /// A single-button alert for callers outside this class. It is async void, so callers
        /// cannot await it.
        /// </summary>
        public async void DisplayAlert(string title, string message)
        {
            await _view.DisplayAlert(title, message, "Ok");
        }

        public bool IsPersistent()
        {
            return _isPersistent;
        }

        /// <summary>
        /// K is cleared whichever button is chosen. TryAgain reruns the whole email login from the
        /// stored fields, which rechecks validation. Exit replaces the main page with a new
        /// FirstPage instead of popping the modal.
        /// </summary>
        private async void InAttesa()
        {
            bool res = await _view.DisplayAlert(DorteTec.Resources.Lang.Warning, DorteTec.Resources.Lang.PendingLocale, DorteTec.Resources.Lang.TryAgain, DorteTec.Resources.Lang.Exit);
            DorteTecModel.Instance.K = "";
            if (res)
            {
                LoginWithMailAndPassword();
            }
            else
            {
                Application.Current.MainPage = new FirstPage();
            }
        }
    }
}
