/*
 * Drives the user profile screen for either a customer or a restaurant owner. InitByCliente or
 * InitByRistoratore must run first: each hides the buttons that do not apply, records the role,
 * then calls Init, which wires handlers, sets per-platform icons and shows the profile panel. The
 * screen switches among four panels (profile, rules, delete account, loader) only by toggling
 * their visibility. Account deletion asks for confirmation, removes the role's data and Firebase
 * user on a background task, then calls Logout. Logout clears the shared model's session, stored
 * properties and secure storage, then restarts from the first page.
 */
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using DorteTec.Views.Prenotazioni;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    /// <summary>
    /// Controller per la pagina del profilo dell'utente, utilizzata per effettuare il logout, eliminare l'account e accedere alle sezioni collegate.
    /// </summary>
    public class ProfileController : IProfileController
    {
        /// <summary>
        /// The page whose named controls every handler here shows, hides or relabels directly.
        /// </summary>
        ProfilePage _view;

        /// <summary>
        /// Set only by the two Init entry points. It chooses whose email is used for login and
        /// password reset, which delete path runs, and which current objects Logout clears.
        /// </summary>
        bool _isRistoratore;

        public ProfileController(ProfilePage view)
        {
            _view = view;
        }

        /// <summary>
        /// Both checks can apply together. An Apple login without mail hides every
        /// account-management button and shows the warning label instead. The Team app type also
        /// hides tutorial, rules and bookings, so bookings end up hidden if either condition holds.
        /// </summary>
        public void InitByCliente()
        {
            _isRistoratore = false;

            if (DorteTecModel.Instance.AppleLoginStatus == Enums.AppleLoginStatus.NoMail)
            {
                _view.modificaAccountButtonLayout.IsVisible = false;
                _view.couponButtonLayout.IsVisible = false;
                _view.prenotazioniButtonLayout.IsVisible = false;
                _view.eliminaAccountButtonLayout.IsVisible = false;
                _view.segnalazioniButtonLayout.IsVisible = false;
                _view.modificaPasswordButtonLayout.IsVisible = false;
                _view.noMailIDAppleLabel.IsVisible = true;
                _view.noMailIDAppleLabel.Text = Lang.IDAppleNoMailWarning;
            }
            else
            {
                _view.noMailIDAppleLabel.IsVisible = false;
            }

            if (DorteTecModel.Instance.AppType == Enums.AppType.Team)
            {
                _view.tutorialButtonLayout.IsVisible = false;
                _view.regolamentoButtonLayout.IsVisible = false;
                _view.prenotazioniButtonLayout.IsVisible = false;
            }

            Init();
        }

        /// <summary>
        /// Owners never see tutorial, account edit, coupon or bookings, whatever the app type. The
        /// other buttons keep the visibility set in the page markup.
        /// </summary>
        public void InitByRistoratore()
        {
            _isRistoratore = true;

            _view.tutorialButtonLayout.IsVisible = false;
            _view.modificaAccountButtonLayout.IsVisible = false;
            _view.couponButtonLayout.IsVisible = false;
            _view.prenotazioniButtonLayout.IsVisible = false;

            Init();
        }

        /// <summary>
        /// Handlers are attached with +=, so each call adds another subscription. A second call
        /// would make one click on back or delete run its handler twice.
        /// </summary>
        public void Init()
        {
            _view.eliminaLayout.IsVisible = false;
            _view.loader.IsVisible = false;

            _view.TopToolbar.indietroButton.Clicked += ButtonBack;
            _view.TopToolbar.menu.IsVisible = false;
            _view.TopToolbar.menu.Text = " ";
            // Each icon picks its glyph code by platform, one value on Android and another on all
            // other platforms, because each platform uses its own icon font.
            _view.tutorialIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf128" : "\ue0c6";
            _view.regoloamentoIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf0c9" : "\ue90e";

            // The same button is relabelled by app type. Team shows "Coupon"; other types show the
            // photos text with a different glyph. The Coupon handler opens ClienteCouponPage in
            // both cases.
            if (DorteTecModel.Instance.AppType == Enums.AppType.Team)
            {
                _view.couponIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf560" : "\ue53f";
                _view.couponLabel.Text = "Coupon";
            }
            else
            {
                _view.couponIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf302" : "\ue413";
                _view.couponLabel.Text = Lang.YourPhotos;
            }

            _view.prenotazioniIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf0c0" : "\ue7ef";

            _view.segnalazioniIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf071" : "\ue002";
            _view.esciIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf2f5" : "\ue9ba";

            _view.eliminaAccountIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf506" : "\ue872";
            _view.modificaAccountIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf007" : "\ue7fd";
            _view.modificaPasswordIcon.Text = Device.RuntimePlatform == Device.Android ? "\uf13e" : "\ue898";

            _view.confermaEliminaAccountBaseButton.Clicked += DeleteBase;
            _view.confermaEliminaAccountCredentialsButton.Clicked += DeleteCredentials;

            // Deletion starts on the credentials panel, which needs no password. The password
            // panel's button is wired above but stays hidden.
            _view.eliminaBaseLayout.IsVisible = false;
            _view.eliminaCredentialsLayout.IsVisible = true;

            _view.instagramPolicyLayout.span1.Text = "";
            _view.instagramPolicyLayout.span2.Text = "\n";

            // Viene visualizzata la pagina del profilo.
            ToProfile(null, null);
        }

        public async void Tutorial(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new ClienteTutorialPage(false));
        }

        /// <summary>
        /// Reads CurrentCliente, so it relies on the customer role. Init by restaurant owner hides
        /// this button.
        /// </summary>
        public async void ModificaAccount(object sender, EventArgs e)
        {
            // Effettuo il controllo sulla connettività internet.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == false)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }

            await _view.Navigation.PushModalAsync(new NavigationPage(new CompletaRegistrazionePage(DorteTecModel.Instance.DBUtenti.CurrentCliente.Email, true)));
        }

        public async void Segnalazioni(object sender, EventArgs e)
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }

            // Passes the role flag so the reports page knows whether the user is a restaurant
            // owner.
            await _view.Navigation.PushModalAsync(new NavigationPage(new SegnalazioniPage(_isRistoratore)));
        }

        public async void Coupon(object sender, EventArgs e)
        {
            // Effettuo il controllo sulla connettività internet.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == false)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }

            await _view.Navigation.PushModalAsync(new NavigationPage(new ClienteCouponPage()));
        }

        public async void Prenotazioni(object sender, EventArgs e)
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }

            await _view.Navigation.PushModalAsync(new NavigationPage(new ClienteGestionePrenotazioniPage()));
        }

        /// <summary>
        /// Password-confirmed deletion. It needs a connection and a non-blank password, then asks
        /// the user to confirm. After that it shows the loader and logs in again with the current
        /// role's email and the typed password. A failed login returns to the delete panel with an
        /// auth error. A successful one deletes the role's data and then logs out.
        /// </summary>
        private async void DeleteBase(object sender, EventArgs e)
        {
            try
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }
                if (string.IsNullOrWhiteSpace(_view.passwordEntry.Text))
                {
                    await _view.DisplayAlert(Lang.Error, Lang.MissingPasswordEliminateProfileError, "Ok");
                    return;
                }

                if (await _view.DisplayAlert(Lang.AccountDeletion, Lang.AccountDeletionWarning, Lang.Yes, Lang.No))
                {
                    Load();
                    // Starting from an empty id and resetting it in the catch sends a login that
                    // throws into the same failure branch as one that returns empty.
                    string id = "";
                    try
                    {
                        if (_isRistoratore)
                            id = await DorteTecModel.Instance.AuthFirebase.LoginWithEmailPassword(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Email, _view.passwordEntry.Text);
                        else
                            id = await DorteTecModel.Instance.AuthFirebase.LoginWithEmailPassword(DorteTecModel.Instance.DBUtenti.CurrentCliente.Email, _view.passwordEntry.Text);
                    }
                    catch (Exception)
                    {
                        id = "";
                    }

                    if (id == String.Empty)
                    {
                        ToDeleteAccount(null, null);
                        await _view.DisplayAlert(Lang.Error, Lang.AuthError, "Ok");
                        return;
                    }

                    // Runs the deletion off the UI thread. Awaiting it means Logout waits for the
                    // deletion to finish. An exception inside reaches the outer catch, which shows
                    // the delete panel again instead of logging out.
                    await Task.Run(async () =>
                    {
                        if (_isRistoratore)
                        {
                            await DeleteRistoratore();
                        }
                        else
                        {
                            await DeleteCliente();
                        }
                    });

                    Logout();
                }
            }
            catch (Exception)
            {
                ToDeleteAccount(null, null);
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Same flow as DeleteBase, but without the password check and re-login.
        /// </summary>
        private async void DeleteCredentials(object sender, EventArgs e)
        {
            try
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                if (await _view.DisplayAlert(Lang.AccountDeletion, Lang.AccountDeletionWarning, Lang.Yes, Lang.No))
                {
                    Load();

                    await Task.Run(async () =>
                    {
                        if (_isRistoratore)
                        {
                            await DeleteRistoratore();
                        }
                        else
                        {
                            await DeleteCliente();
                        }
                    });

                    Logout();
                }
            }
            catch (Exception)
            {
                ToDeleteAccount(null, null);
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Removes the customer record first. The Firebase user is deleted only when no
        /// restaurant-owner record exists for the same Uid, so an account that is also an owner
        /// keeps its login.
        /// </summary>
        private async Task DeleteCliente()
        {
            DorteTecModel.Instance.DBUtenti.DeleteCurrentCliente();

            if (DorteTecModel.Instance.DBUtenti.GetRistoratore(DorteTecModel.Instance.Uid) == null)
            {
                await DorteTecModel.Instance.AuthFirebase.DeleteUser();
            }
        }

        // Questa funzione cancella il locale corrente e l'account da ristoratore.
        public async Task DeleteRistoratore()
        {
            // Deletes the current locale, identified by id, nation and locality, with the fixed
            // flags shown. The Firebase user is then deleted in every case.
            DorteTecModel.Instance.DBLocali.DeleteLocale(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, true, false, false);

            await DorteTecModel.Instance.AuthFirebase.DeleteUser();
        }

        public async void Esci(object sender, EventArgs e)
        {
            // Logs out only if the user answers Yes to the exit prompt.
            if (await _view.DisplayAlert(Lang.Exit, "", Lang.Yes, Lang.No)) Logout();
        }

        /// <summary>
        /// Order matters. It clears the role's current objects and the Uid and K strings, signs out
        /// of Google when the stored credentials say so, wipes secure storage and app properties,
        /// saves them, and restarts. Any exception is caught here, so a failure partway leaves the
        /// remaining steps undone.
        /// </summary>
        public async void Logout()
        {
            try
            {
                if (_isRistoratore)
                {
                    DorteTecModel.Instance.DBUtenti.CurrentRistoratore = null;
                    DorteTecModel.Instance.DBLocali.CurrentLocale = null;
                }
                else
                {
                    DorteTecModel.Instance.DBUtenti.CurrentCliente = null;
                }
                DorteTecModel.Instance.Uid = "";
                DorteTecModel.Instance.K = "";

                // ContainsKey is checked first because indexing a missing key in the properties
                // dictionary throws.
                if (Application.Current.Properties.ContainsKey("Credentials") && ((string)Application.Current.Properties["Credentials"] == "Google"))
                {
                    DorteTecModel.Instance.GoogleLoginStatus = DorteTec.Enums.GoogleLoginStatus.Undefined;
                    await DorteTecModel.Instance.AuthFirebase.GoogleLogout();
                    Application.Current.Properties.Remove("Credentials");
                }

                SecureStorage.RemoveAll();
                Application.Current.Properties.Clear();
                // Saving persists the cleared properties, so a later launch finds no stored
                // credentials.
                await Application.Current.SavePropertiesAsync();
                DorteTecModel.Instance.FirstPage.RestartAfterLogout();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Sends a reset email to the current role's address. A false result and an exception both
        /// end in the same generic error alert.
        /// </summary>
        public async void ModificaPassword(object sender, EventArgs e)
        {
            try
            {
                // Effettuo il controllo sulla connettività internet.
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == false)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                bool sended = false;
                if (_isRistoratore)
                {
                    sended = await DorteTecModel.Instance.AuthFirebase.SendPasswordResetEmail(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Email);
                }
                else
                {
                    sended = await DorteTecModel.Instance.AuthFirebase.SendPasswordResetEmail(DorteTecModel.Instance.DBUtenti.CurrentCliente.Email);
                }

                if (sended)
                {
                    await _view.DisplayAlert(Lang.ChangePassword, Lang.ChangePasswordMail, "Ok");
                }
                else
                {
                    await _view.DisplayAlert(Lang.Error, "", "Ok");
                }
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        public void ToRegolamento(object sender, EventArgs e)
        {
            // ToRegolamento and ToDeleteAccount set one back-button glyph. ToProfile sets a
            // different one on Android and the same one on other platforms.
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == Device.Android ? "\uf053" : "\ue5e0";
            // Each panel method sets exactly one of the four panels visible. Here that is the
            // rules panel.
            _view.profiloLayout.IsVisible = false;
            _view.eliminaLayout.IsVisible = false;
            _view.loader.IsVisible = false;
            _view.regoleLayout.IsVisible = true;
        }

        public void ToDeleteAccount(object sender, EventArgs e)
        {
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == Device.Android ? "\uf053" : "\ue5e0";
            _view.profiloLayout.IsVisible = false;
            _view.eliminaLayout.IsVisible = true;
            _view.loader.IsVisible = false;
            _view.regoleLayout.IsVisible = false;
        }

        public void ToProfile(object sender, EventArgs e)
        {
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == Device.Android ? "\uf078" : "\ue5e0";
            _view.profiloLayout.IsVisible = true;
            _view.eliminaLayout.IsVisible = false;
            _view.loader.IsVisible = false;
            _view.regoleLayout.IsVisible = false;
        }

        /// <summary>
        /// Shows only the loader during deletion. The back-button glyph is left as it was.
        /// </summary>
        private void Load()
        {
            _view.profiloLayout.IsVisible = false;
            _view.eliminaLayout.IsVisible = false;
            _view.loader.IsVisible = true;
            _view.regoleLayout.IsVisible = false;
        }

        public void ButtonBack(object sender, EventArgs e)
        {
            Back();
        }

        /// <summary>
        /// From the profile panel, back closes the whole modal page. From rules, delete or the
        /// loader, it returns to the profile panel, so pressing back while loading shows the
        /// profile again.
        /// </summary>
        public async void Back()
        {
            if (_view.profiloLayout.IsVisible)
            {
                await _view.Navigation.PopModalAsync();
                return;
            }
            ToProfile(null, null);
        }
    }
}
