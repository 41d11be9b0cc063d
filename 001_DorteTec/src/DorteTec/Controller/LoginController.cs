using FireAuth;
using Plugin.Connectivity;
using DorteTec.Controller.Interfaces;
using DorteTec.Database;
using DorteTec.Database.Model;
using DorteTec.Database.Models;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Forms.Device;

namespace DorteTec.Controller
{
    // implementata
    public class LoginController : ILoginController
    {
        // implementata
        private LoginPage _view;

        // implementata
        private string _uid;
        /// <summary>
        /// The form inputs arrive through the Set* methods. Email setters trim the text, and
        /// password setters store it as typed.
        /// </summary>
        private string _mailLogin;
        private string _passwordLogin;
        private string _mailRegister;
        private string _passwordRegister;
        private string _confirmPasswordRegister;
        private string _mailCambiaPassword;

        // implementata
        private bool _isRistoratore;
        /// <summary>
        /// true after ToPersistent. It makes failures retry instead of returning to the form. Init
        /// and the credential errors in Login set it back to false.
        /// </summary>
        private bool _isPersistent;
        /// <summary>
        /// Tells Login which persistent method to rerun after a "Network" error.
        /// </summary>
        private AccessMethod _persistentAccessMethod;

        // implementata
        public LoginController(LoginPage view, bool isRistoratore)
        {
            _view = view;
            _isRistoratore = isRistoratore;

            // Each toggle starts with the same per-platform glyph that the ShowPassword* methods
            // set when the editor is masked.
            _view.showPasswordClienteLogin.Text = RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            _view.showPasswordClienteRegister.Text = RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            _view.showConfermaPasswordClienteRegister.Text = RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";

            _view.switchToLoginButton.Clicked += ToLogin;
            _view.switchToRegistrazioneButton.Clicked += ToRegistrazione;

            // In ristoratore mode both mail and password credential layouts are hidden.
            if (_isRistoratore)
            {
                _view.loginCredentialsLayout.IsVisible = false;
                _view.registerCredentialsLayout.IsVisible = false;

                _view.accediregistratiLabel.Text = Lang.LoginAsManager;
            }

            else
            {
                _view.accediregistratiLabel.Text = Lang.LoginAsCliente;
            }

            // per evitare che mi chieda due volte conferma mail

            DorteTecModel.Instance.AuthFirebase.SetGoogleLoginIosLocker();
        }

        // implementata
        public async void Init()
        {
            // Every Init starts outside persistent mode, with no access method to rerun.
            _isPersistent = false;
            _persistentAccessMethod = AccessMethod.Undefined;

            // nasconde graficamente il tasto apple ios e configura i tasti dell'autofirstaccess
            if (RuntimePlatform != Device.iOS)
            {
                // The Apple layouts exist only for iOS. ToLogin hides them again on other
                // platforms.
                _view.loginAppleLayout.IsVisible = false;
                _view.registerAppleLayout.IsVisible = false;
            }

            else
            {
                // These buttons continue or cancel the iOS Google first-access step that
                // LoginGoogle shows.
                _view.iosFirstAccessGoogleAvanti.Clicked += AvantiGoogleIos;
                _view.iosFirstAccessGoogleAnnulla.Clicked += AnnullaGoogleIos;
            }

            // ToForm picks the top-level layout, and ToLogin picks the login tab inside it.
            ToForm();
            ToLogin(null, null);

            // messaggio di errore da injected code
            if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.GoogleLoginError))
            {
                // The Google error is set outside this controller. It is cleared after the alert
                // so the next Init does not show it again.
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                DorteTecModel.Instance.GoogleLoginError = "";
            }
        }

        // implementata
        public void BasePersistent()
        {
            // ToPersistent must run first so that _isPersistent is already true when
            // LoginWithMailAndPassword checks it. The mail and password must already be set
            // through SetEmailLogin and SetPasswordLogin.
            ToPersistent();
            _persistentAccessMethod = AccessMethod.Base;
            LoginWithMailAndPassword();
        }

        // implementata
        public async void LoginWithMailAndPassword()
        {
            // se la prima volta da tasto accedi con alert chiedo di riprovare
            try
            {
                // se la prima volta ho mostro le cose di login
                if (!_isPersistent)
                {
                    // In persistent mode ToPersistent has already chosen the layout, so the form
                    // and loader are switched only for a manual login.
                    _view.LoginLayout.IsVisible = false;
                    _view.loginLoader.IsVisible = true;
                }

                // Cleared before the attempt, so any early return or failed call leaves it empty.
                // Login treats empty as a failed login.
                _uid = string.Empty;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    // se visita persistente allora alert
                    if (_isPersistent)
                    {
                        // Offline in persistent mode gives only a retry button, so this repeats
                        // until a connection appears.
                        await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Riprova");
                        LoginWithMailAndPassword(); // riprovo
                        return;
                    }

                    // altrimenti visito la form normale
                    _view.LoginLayout.IsVisible = true;
                    _view.loginLoader.IsVisible = false;
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                await Task.Run(async () =>
                {
                    // Login reads this value. Empty and "mail" are handled as failures, and
                    // anything else goes on to the role login.
                    _uid = await DorteTecModel.Instance.AuthFirebase.LoginWithEmailPassword(_mailLogin, _passwordLogin);
                });
            }

            // se viene fuori un errore e riselezioni il tasto poi ritornare gestito bene tutto il login
            catch (Exception err)
            {
                // The two-button DisplayAlert returns true for the first button, "Riprova".
                if (await _view.DisplayAlert(Lang.Error, "", "Riprova", "Esci"))
                {
                    LoginWithMailAndPassword();
                    return;
                }

                else
                {
                    // se eseguito tutto da zero è modale questa pagina e serve il pop per tornare indietro
                    await _view.Navigation.PopModalAsync();
                    if (DorteTecModel.Instance.FirstPage != null)
                    {
                        DorteTecModel.Instance.FirstPage.Init("", "");
                    }
                    return;
                }
            }

            // Reached only when the try finished without returning.
            Login();
        }

        // implementata
        public async void LoginGoogle()
        {
            ToLoad();
            _uid = string.Empty;
            // The status is reset before sign-in so the Android wait below ends only on a result
            // from this attempt.
            DorteTecModel.Instance.GoogleLoginStatus = GoogleLoginStatus.Undefined;

            // Both device connectivity and GetGoogleNetworkChecker must pass.
            if (!CrossConnectivity.Current.IsConnected || !DorteTecModel.Instance.DBUtenti.GetGoogleNetworkChecker())
            {
                if (_isPersistent)
                {
                    await _view.DisplayAlert(Lang.Warning, Lang.NoInternet, Lang.TryAgain);
                    LoginGoogle(); // riprovo persistente
                }

                else
                {
                    await _view.DisplayAlert(Lang.Warning, Lang.NoInternet, "Ok");
                    ToForm();
                    ToLogin(null, null);
                }

                return;
            }

            try
            {
                // false is passed for the manual flow. GooglePersistent and AvantiGoogleIos pass
                // true.
                await DorteTecModel.Instance.AuthFirebase.GoogleLogin(false);
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                ToForm();
                ToLogin(null, null);
                return;
            }

            // gestione Stato di successo tramite injected code
            if (RuntimePlatform == "Android")
            {
                // Android checks the status every 5 s, with t counting the seconds waited. The
                // check t >= 25 breaks after the fifth sleep (t = 5, 10, 15, 20, 25), so the wait
                // lasts about 25 s.
                await Task.Run(() =>
                {
                    int t = 0;
                    while (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Undefined)
                    {
                        t += 5;
                        Thread.Sleep(5000);
                        if (t >= 25)
                        {
                            break;
                        }
                    }
                });

                // Only Success continues. Failure, or Undefined after the wait, shows the error.
                if (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Success)
                {
                    // Resetting to Undefined makes the loop below wait for a status written after
                    // LoginWithCredentials. Without the reset, the old Success would end that loop
                    // at once.
                    DorteTecModel.Instance.GoogleLoginStatus = GoogleLoginStatus.Undefined; // per evitare interferenze persistente

                    // per evitare errori in deploy
                    if (string.IsNullOrWhiteSpace(_uid))
                    {
                        // Falls back to the model Uid when _uid was not filled by the sign-in.
                        _uid = DorteTecModel.Instance.Uid;
                    }

                    LoginWithCredentials("Google");

                    // This loop ends only when something sets the status away from Undefined. It
                    // sleeps 1 s between checks.
                    await Task.Run(() =>
                    {
                        while (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Undefined)
                        {
                            Thread.Sleep(1000);
                        }
                    });

                    // non ho il controllo con il timeout, se va in crash amen riparte con persistente e non rischia niente
                    if (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Undefined)
                    {
                        await _view.DisplayAlert(Lang.Error, "", "Ok");
                        ToForm();
                        ToLogin(null, null);
                    }
                }

                else
                {
                    await _view.DisplayAlert(Lang.Error, "", "Ok");
                    ToForm();
                }
            }

            // passo a conferma d'accesso
            else
            {
                // iOS does not poll. It shows the confirmation layout, and AvantiGoogleIos carries
                // on from there.
                ToIosFirstAccessGoogle();
            }
        }

        // implementata
        public async void GooglePersistent()
        {
            ToPersistent();
            _persistentAccessMethod = AccessMethod.Google;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, "La connessione a internet sembra non essere sufficiente per poter utilizzare il servizio", "Riprova");
                GooglePersistent();
                return;
            }

            try
            {
                await DorteTecModel.Instance.AuthFirebase.GoogleLogin(true);
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");

                // per sicurezza if perchè puo non servire
                await _view.Navigation.PopModalAsync();
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }

            // gestione Stato di successo tramite injected code
            if (RuntimePlatform == "Android") // probabilmente _persistentAccessMethod non necessario perchè la lock è insita in logingoogle che è chiamata solo qui o in persistente
            {
                // Same polling as in LoginGoogle, but the break needs t > 40. At t = 40 the loop
                // keeps going, and it breaks at t = 45, so the wait is nine sleeps, about 45 s.
                await Task.Run(() =>
                {
                    int t = 0;
                    while (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Undefined)
                    {
                        t += 5;
                        Thread.Sleep(5000);
                        if (t > 40)
                        {
                            break;
                        }
                    }
                });

                // Unlike LoginGoogle, the status is not reset here before LoginWithCredentials.
                if (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Success)
                {
                    if (string.IsNullOrWhiteSpace(_uid))
                    {
                        _uid = DorteTecModel.Instance.Uid;
                    }

                    LoginWithCredentials("Google");
                }

                // altrimenti
                else
                {
                    if (await _view.DisplayAlert(Lang.Error, "", "Riprova", "Esci"))
                    {
                        GooglePersistent();
                    }

                    else
                    {
                        await _view.Navigation.PopModalAsync();
                        if (DorteTecModel.Instance.FirstPage != null)
                        {
                            DorteTecModel.Instance.FirstPage.Init("", "");
                        }
                        return;
                    }
                }
            }

            else // case in cui e di persistente (nella prima la visita è fermata dal messaggio sull'account e poi rieseguo da zero)
            {
                // se su ios non ho un minimo di sleep allora non eta il tempo di funzionare (controllo)
                await Task.Run(() =>
                {
                    // iOS checks once after a 1 s pause. Undefined restarts the whole flow, and
                    // Success needs nothing further here.
                    Thread.Sleep(1000);
                });

                if (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Undefined)
                {
                    GooglePersistent();
                }

                if (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Failure)
                {
                    if (await _view.DisplayAlert(Lang.Error, "", "Riprova", "Esci"))
                    {
                        GooglePersistent();
                    }

                    else
                    {
                        await _view.Navigation.PopModalAsync();
                        if (DorteTecModel.Instance.FirstPage != null)
                        {
                            DorteTecModel.Instance.FirstPage.Init("", "");
                        }
                    }
                }
            }
        }

        // implementata
        // questo choosing della justificazione alla funzione mi piace perchè permette di passare in maniere controllata gli attributi
        private async void AvantiGoogleIos(object sender, EventArgs e)
        {
            // On success this method does nothing more. On error, Init rebuilds the page state.
            ToLoad();

            try
            {
                await DorteTecModel.Instance.AuthFirebase.GoogleLogin(true);
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                Init();
                return;
            }
        }

        // implementata
        private void AnnullaGoogleIos(object sender, EventArgs e)
        {
            // Returns to the login tab of the form.
            ToForm();
            ToLogin(null, null);

            // Reset per consentire add account google nel caso in cui utente provi a registrarsi con mail già esistente
            DorteTecModel.Instance.AuthFirebase.SetGoogleLoginIosLocker();
        }

        private void InitClienteFromIDApple()
        {
            // Builds an in-memory Cliente for an Apple sign-in with no mail. Its Id is the model
            // Uid, its username is the prefix plus AppleLoginID, and every other field is "-".
            DorteTecModel.Instance.DBUtenti.CurrentCliente = new Cliente();

            DorteTecModel.Instance.DBUtenti.CurrentCliente.Id = DorteTecModel.Instance.Uid;
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Email = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente = "UtenteApple" + DorteTecModel.Instance.AppleLoginID;
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Nome = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Cognome = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso = "-";
            DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita = "-";
        }

        public void LoginFacebook()
        {
        }

        public async void LoginApple()
        {
            ToLoad();

            if (CrossConnectivity.Current.IsConnected)
            {
                // false is passed for the manual flow. ApplePersistent passes true.
                if (await DorteTecModel.Instance.AuthFirebase.AppleLogin(false))
                {
                    // per evitare errori in deploy
                    if (string.IsNullOrWhiteSpace(_uid))
                    {
                        _uid = DorteTecModel.Instance.Uid;
                    }

                    LoginWithCredentials("Apple");
                }

                else
                {
                    // On failure the modal is popped, which leaves the LoginPage.
                    await _view.Navigation.PopModalAsync();
                    DorteTecModel.Instance.K = ""; // settato true quando in pagina selezione cliente/ristoratore c'è da registrazione google per evitare selezione immediata ristoartore
                                                  // portato qui per evitare che se faccio click su home dopo aver provato ad entrare con una mail scorretta, si apra comunque
                                                  // pagina selezione registrazione a causa di K true e quindi mostro la home (il primo if c'è per evitare crash al primo accesso)
                    if (DorteTecModel.Instance.FirstPage != null)
                        DorteTecModel.Instance.FirstPage.Init("", "");
                }

                return;
            }

            else
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                await _view.Navigation.PopModalAsync();
                DorteTecModel.Instance.K = ""; // settato true quando in pagina selezione cliente/ristoratore c'è da registrazione google per evitare selezione immediata ristoartore
                                              // portato qui per evitare che se faccio click su home dopo aver provato ad entrare con una mail scorretta, si apra comunque
                                              // pagina selezione registrazione a causa di K true e quindi mostro la home (il primo if c'è per evitare crash al primo accesso)
                if (DorteTecModel.Instance.FirstPage != null)
                    DorteTecModel.Instance.FirstPage.Init("", "");
            }
        }

        public async void ApplePersistent()
        {
            ToPersistent();
            _persistentAccessMethod = AccessMethod.Apple;

            if (CrossConnectivity.Current.IsConnected)
            {
                if (await DorteTecModel.Instance.AuthFirebase.AppleLogin(true))
                {
                    // per evitare errori in deploy
                    if (string.IsNullOrWhiteSpace(_uid))
                    {
                        _uid = DorteTecModel.Instance.Uid;
                    }

                    LoginWithCredentials("Apple");
                }

                else
                {
                    await _view.Navigation.PopModalAsync();
                    if (DorteTecModel.Instance.FirstPage != null)
                    {
                        DorteTecModel.Instance.FirstPage.Init("", "");
                    }
                    return;
                }
            }

            else
            {
                // Offline here offers retry or exit. Retry reruns ApplePersistent, with no limit
                // on the number of attempts.
                if (await _view.DisplayAlert(Lang.Error, "", "Riprova", "Esci"))
                {
                    ApplePersistent();
                }

                else
                {
                    await _view.Navigation.PopModalAsync();
                    if (DorteTecModel.Instance.FirstPage != null)
                    {
                        DorteTecModel.Instance.FirstPage.Init("", "");
                    }
                    return;
                }
            }
        }

        // implementata
        public void LoginWithCredentials(string credentials)
        {
            // ManagePropertiesCredentials is async void, so its save may still be running when
            // Login starts.
            ManagePropertiesCredentials(credentials);
            Login();
        }

        // implementata
        private async void Login()
        {
            // funzione che manda su uscendo sia se stai facendo il login dal niente, sia se stai loggando in maniera persistente ( serve per il login con enter su pagina )
            try
            {
                // verificato corretezza mail e di inserimento della password tramite la valorazione di uid diversa da null, (try catch per evitare crash con ios, google)
                if (_uid == string.Empty) // ok
                {
                    // An empty uid means a network error when LoginErrorException is "Network",
                    // and wrong credentials otherwise.
                    if (DorteTecModel.Instance.LoginErrorException == "Network") // settato da firebase
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "La connessione a internet sembra non essere sufficiente per poter utilizzare il servizio", "Riprova");

                        // ripeto in modalità persistente dipendente dal metodo
                        if (_persistentAccessMethod == AccessMethod.Base)
                        {
                            BasePersistent();
                        }

                        if (_persistentAccessMethod == AccessMethod.Google)
                        {
                            GooglePersistent();
                        }

                        if (_persistentAccessMethod == AccessMethod.Apple)
                        {
                            ApplePersistent();
                        }
                    }

                    else
                    {
                        // Wrong credentials drop persistence, so the next attempt goes through the
                        // normal form.
                        ToForm();
                        ToLogin(null, null);
                        _isPersistent = false;
                        await _view.DisplayAlert(Lang.Error, Lang.WrongCredentialsError, "Ok");
                    }

                    return; // torno indietro
                }

                // "mail" is a sentinel that LoginWithEmailPassword returns. It is not a user id.
                if (_uid == "mail") // mail da confermare ( una sorta di caso speciale di uid non corretta )
                {
                    ToForm();
                    ToLogin(null, null);
                    _isPersistent = false;
                    await _view.DisplayAlert(Lang.Error, Lang.MailToVerifyError, "Ok");
                    return;
                }

                // The token is refreshed before the role login. A failure here goes to the catch,
                // not to the form.
                await DorteTecModel.Instance.AuthFirebase.RefreshToken();
            }

            catch (Exception err) // ok
            {
                // Any exception leaves the login page: the modal is popped and FirstPage is
                // reinitialized if it exists.
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                await _view.Navigation.PopModalAsync();
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }

            // The role is fixed at construction, so one controller never switches between cliente
            // and ristoratore.
            if (_isRistoratore)
                await LoginRistoratore();
            else
                await LoginCliente();
        }

        // implementata
        private async Task LoginCliente()
        {
            try
            {
                // Credentials are saved only on a manual login. Persistent logins skip re-saving.
                if (!_isPersistent)
                {
                    ManagePropertiesCliente();
                }

                // per lato utente quando logga come ristoratore viene bloccato nella pagina che modifica l'acount (credenziali) e non viene reindirizzato alla home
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

                    // Replacing MainPage drops the modal LoginPage along with its navigation
                    // stack.
                    Xamarin.Forms.Application.Current.MainPage = new ClienteNavigationPage();
                }

                // accesso tramite id apple
                else if (DorteTecModel.Instance.AppleLoginStatus == AppleLoginStatus.NoMail)
                {
                    // lavoro solo su firebase e dalla ricerca di una mail lo utilizzo anche per recuperare username etc etc
                    // in questo caso una volta verificato l'uid, essendo che non ho mail sicuro non lo ho registrato (e anche perchè eventuale utenza con uid registrato su database sarebbe ritornata non null e sarei rimasto di là)

                    // per evitare vista registrazione stesso id ma account differenti
                    InitClienteFromIDApple();

                    // mi assicuro che torni sul clienteNavigationPage e non su possibile utenza precedente
                    Xamarin.Forms.Application.Current.MainPage = new ClienteNavigationPage(); // passo cliente in modo tale da ritornare cliente
                }

                else
                {
                    // MettiPorco runs only when K is blank. The access counter is updated in both
                    // cases.
                    await Task.Run(() =>
                    {
                        // se utente non ha mail non valida allora lo resetto come se fosse un registrato normale del database salvandolo su firebase
                        if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.K))
                        {
                            DorteTecModel.Instance.DBUtenti.MettiPorco(_uid);
                        }

                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiCliente(_uid);
                    });

                    // se visita da possibile acesso registrazione su google con id apple ( per evitare crash aggiorna db )
                    await _view.Navigation.PushModalAsync(new NavigationPage(new CompletaRegistrazionePage(_mailLogin, false)));
                }
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                DorteTecModel.Instance.K = ""; // per sicurezza con utenze multiple stesso device
                await _view.Navigation.PopModalAsync();
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }
        }

        // implementata
        private async Task LoginRistoratore()
        {
            try
            {
                // Unlike LoginCliente, this saves on persistent logins too. It is guarded only by
                // a non-blank mail and password.
                ManagePropertiesRistoratore();
                // per lato utente quando logga come ristoratore viene bloccato nella pagina che modifica l'acount (credenziali) e non viene reindirizzato alla home
                bool result = false;

                await Task.Run(() =>
                {
                    result = _uid.LoginRistoratore();
                });

                if (result)
                {
                    ValidazioneLocale stato = null;

                    await Task.Run(() =>
                    {
                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiRistoratore(_uid);
                    });

                    // A blank PartitaIVA skips the locale lookup and goes straight to the
                    // validation page.
                    if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.PartitaIVA))
                    {
                        await Task.Run(() =>
                        {
                            // The locale is looked up by owner id, nation and locality together.
                            DorteTecModel.Instance.DBLocali.CurrentLocale = DorteTecModel.Instance.DBLocali.Get(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita);
                        });

                        if (DorteTecModel.Instance.DBLocali.CurrentLocale != null)
                        {
                            // validato e visualizza pagina di utilizzo ristoratore
                            stato = null;
                            await Task.Run(() =>
                            {
                                stato = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(_uid);
                            });

                            if (stato != null && stato.Verified)
                            {
                                Xamarin.Forms.Application.Current.MainPage = new RistoratoreNavigationPage();
                            }

                            // non validato
                            // secondo caso in cui ristoratore non ha anagrafica sul database validato ma potrebbe essere perchè ha inserito solo alcuni dati su firebase senza aver mai reinserito i propri locali
                            else if (stato != null && !stato.Verified)
                            {
                                // stato verifica in attesa
                                if (DorteTecModel.Instance.DBValidazioneLocali.GetToValidate(_uid) != null)
                                {
                                    InAttesa();
                                }

                                // non verificato passo pagina aggiunta locale
                                else
                                {
                                    await _view.DisplayAlert(Lang.Warning, Lang.RefusedLocaleError, "Ok");
                                    await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(_uid)));
                                }
                            }

                            else
                            {
                                // With no validation record, a to-validate record is created and
                                // the user is shown the pending alert.
                                DorteTecModel.Instance.DBValidazioneLocali.CreateToValidate(_uid); // secondo me è in attesa anche chi non ha cliccato su validazione perchè non cambia motivo principale
                                InAttesa();
                            }
                        }

                        // primo caso in cui ristoratore non ha anagrafica sul database
                        else
                        {
                            await Task.Run(() =>
                            {
                                stato = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(_uid);
                            });

                            // The rejection alert appears only when an unverified record exists.
                            // With no record at all, the page opens without it.
                            if (stato != null && !stato.Verified)
                            {
                                await _view.DisplayAlert(Lang.Warning, Lang.RefusedLocaleError, "Ok");
                            }

                            await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(_uid)));
                        }
                    }

                    else
                    {
                        await Task.Run(() =>
                        {
                            stato = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(_uid);
                        });

                        if (stato != null && !stato.Verified)
                        {
                            await _view.DisplayAlert(Lang.Warning, Lang.RefusedLocaleError, "Ok");
                        }

                        await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(_uid)));
                    }
                }

                else
                {
                    await Task.Run(() =>
                    {
                        // se utente non ha mail non valida allora lo resetto come se fosse un registrato normale del database salvandolo su firebase
                        if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.K))
                        {
                            DorteTecModel.Instance.DBUtenti.MettiPorco(_uid);
                        }

                        // Id comes from the model Uid, not _uid. They match only when _uid was
                        // filled from it.
                        DorteTecModel.Instance.DBUtenti.CreateRistoratore(new Ristoratore
                        {
                            Id = DorteTecModel.Instance.Uid,
                            Email = _mailLogin,
                            Localita = "Genova",
                        });
                    });

                    // The next pass is expected to take the result branch. Each pass that still
                    // gets false creates the record again and recurses again.
                    await LoginRistoratore(); // richiamo e rientro tranquillamente dentro l'if e vado a creare all login
                }
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                await _view.Navigation.PopModalAsync();
                DorteTecModel.Instance.K = ""; // per sicurezza con utenze multiple stesso device
                if (DorteTecModel.Instance.FirstPage != null)
                {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }
                return;
            }
        }

        // implementata
        public async void Register()
        {
            // Controllo su conferma password
            try
            {
                // The loader is shown first. Every exit path restores the form and the proper tab.
                ToLoad();

                // The match check comes before the strength rules, so a mismatch is reported
                // first.
                if (_passwordRegister != _confirmPasswordRegister)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.PasswordsMismatchError, "Ok");
                    ToForm();
                    ToRegistrazione(null, null);
                    return;
                }

                // passo controllo sulla password
                if (!ValidatePassword())
                {
                    await _view.DisplayAlert(Lang.Error, Lang.PasswordConstraints, "Ok");
                    ToForm();
                    ToRegistrazione(null, null);
                    return;
                }

                // passo controllo di server da parte di firebase (Ã¨ un controllo sulla mail)
                if (await DorteTecModel.Instance.AuthFirebase.CreateUser(_mailRegister, _passwordRegister, _isRistoratore))
                {
                    // A successful registration returns to the login tab, because the mail must be
                    // verified before logging in.
                    await _view.DisplayAlert(Lang.SuccessfulRegistration, Lang.MailToVerify, "Ok");
                    ToForm();
                    ToLogin(null, null);
                }

                else
                {
                    await _view.DisplayAlert(Lang.Error, Lang.RegistrationServerError, "Ok");
                    ToForm();
                    ToRegistrazione(null, null);
                }
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                // The catch restores only the form and loader, not the tab.
                _view.LoginLayout.IsVisible = true;
                _view.loginLoader.IsVisible = false;
                return;
            }
        }

        // implementata
        private bool ValidatePassword()
        {
            // Rules: at least one digit, at least one ASCII capital A to Z, and at least 8
            // characters in a row with no line break between them. For example, "Passw0rd" passes,
            // "password1" fails for lack of a capital, and "Pas1" fails on length. Accented
            // capitals such as "É" do not count. A null password makes IsMatch throw, and
            // Register's catch handles that.
            var hasNumber = new Regex(@"[0-9]+");
            var hasUpperChar = new Regex(@"[A-Z]+");
            var hasMinChar = new Regex(@".{8,}");

            bool hasNumb = hasNumber.IsMatch(_passwordRegister);
            bool hasUp = hasUpperChar.IsMatch(_passwordRegister);
            bool hasMin = hasMinChar.IsMatch(_passwordRegister);

            return hasNumb && hasUp && hasMin;
        }

        // implementata
        public async void CambiaPassword()
        {
            ToLoad();

            try
            {
                // A false result means the reset mail was not sent, which is reported as a wrong
                // address.
                if (await DependencyService.Get<IAuth>().SendPasswordResetEmail(_mailCambiaPassword))
                {
                    await _view.DisplayAlert(Lang.ChangePassword, Lang.ChangePasswordMail, "Ok");
                }

                else
                {
                    await _view.DisplayAlert(Lang.Error, Lang.WrongMailError, "Ok");
                }
            }

            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }

            // Both outcomes and the catch end on the login tab.
            ToForm();
            ToLogin(null, null);
        }

        // implementata
        private async void ManagePropertiesRistoratore()
        {
            if (!string.IsNullOrWhiteSpace(_mailLogin) && !string.IsNullOrWhiteSpace(_passwordLogin))
            {
                ManageProperties();
                // ManageProperties adds "Mail" before its first await, so this save includes it.
                // The password goes to SecureStorage, not Properties.
                await Application.Current.SavePropertiesAsync();
            }
        }

        // implementata
        private async void ManagePropertiesCliente()
        {
            if (!string.IsNullOrWhiteSpace(_mailLogin) && !string.IsNullOrWhiteSpace(_passwordLogin))
            {
                ManageProperties();
                await Application.Current.SavePropertiesAsync();
            }
        }

        // implementata
        private async void ManageProperties()
        {
            // il login viene fatto con la mail dell'utente quindi dovrebbe risolvere il problema delle account transition infatti l'app è di sistema (folder)

            if (Application.Current.Properties.ContainsKey("Mail"))//ispirato da https://stackoverflow.com/questions/39821381/changing-value-in-xamarin-forms-application-properties-dictionary
            {
                // Dictionary.Add throws ArgumentException when the key already exists, so the old
                // entry is removed first.
                Application.Current.Properties.Remove("Mail");
            }

            Application.Current.Properties.Add("Mail", _mailLogin);
            // The password is kept in SecureStorage rather than in the Properties dictionary.
            await SecureStorage.SetAsync("Password", _passwordLogin);
        }

        // implementata
        private async void ManagePropertiesCredentials(string credential) // per distinguere metodi di accedi per apple e google (non chiedere conferma email)
        {
            if (Application.Current.Properties.ContainsKey("Credentials"))
            {
                Application.Current.Properties.Remove("Credentials");
            }

            Application.Current.Properties.Add("Credentials", credential);
            // Saved at once so the access method is stored before Login continues.
            await Application.Current.SavePropertiesAsync();
        }

        // implementata
        public bool IsPersistent()
        {
            return _isPersistent;
        }

        // implementata
        private async void InAttesa()
        {
            // perchè su ios si bugga se eseguita su uiThread
            bool result = await _view.DisplayAlert(Lang.Warning, Lang.PendingLocale, Lang.TryAgain, Lang.Exit);

            // K is cleared before either choice is acted on.
            DorteTecModel.Instance.K = ""; // per evitare apertura normale se click su exit

            if (result)
            {
                LoginWithMailAndPassword(); // in questo caso persistent qui è false quindi entrerà la prima volta a tutti gli effetti ma da account utilizzato in precedenza
                                            // che non è un controllo alla sen con database, ma lo sarà a priori da chiedo su ri-inserimento dei vecchi dati se riavvio persistente
            }

            else
            {
                // Exit replaces the whole MainPage with a new FirstPage.
                Xamarin.Forms.Application.Current.MainPage = new FirstPage();
            }
        }

        // implementata
        public void SetUid(string uid)
        {
            _uid = uid;
        }

        // implementata
        public void SetEmailLogin(string email)
        {
            // A null email throws NullReferenceException on Trim.
            _mailLogin = email.Trim();
        }

        // implementata
        public void SetPasswordLogin(string password)
        {
            _passwordLogin = password;
        }

        // implementata
        public void SetEmailRegister(string email)
        {
            _mailRegister = email.Trim();
        }

        // implementata
        public void SetPasswordRegister(string password)
        {
            _passwordRegister = password;
        }

        // implementata
        public void SetConfirmPasswordRegister(string password)
        {
            _confirmPasswordRegister = password;
        }

        // implementata
        public void SetEmailCambiaPassword(string email)
        {
            _mailCambiaPassword = email.Trim();
        }

        // implementata
        public void ToPersistent()
        {
            // Like ToLoad, ToIosFirstAccessGoogle and ToForm, this shows exactly one of the four
            // layouts. Only this one also sets _isPersistent.
            _isPersistent = true;
            _view.loginLoader.IsVisible = false;
            _view.LoginLayout.IsVisible = false;
            _view.iosFirstAccessGoogle.IsVisible = false;
            _view.persistentLoginLayout.IsVisible = true;
        }

        // implementata
        public void ToLoad()
        {
            _view.loginLoader.IsVisible = true;
            _view.LoginLayout.IsVisible = false;
            _view.iosFirstAccessGoogle.IsVisible = false;
            _view.persistentLoginLayout.IsVisible= false;
        }

        // implementata
        public void ToIosFirstAccessGoogle()
        {
            _view.loginLoader.IsVisible = false;
            _view.LoginLayout.IsVisible = false;
            _view.iosFirstAccessGoogle.IsVisible = true;
            _view.persistentLoginLayout.IsVisible = false;
        }

        // implementata
        public void ToForm()
        {
            _view.loginLoader.IsVisible = false;
            _view.LoginLayout.IsVisible = true;
            _view.iosFirstAccessGoogle.IsVisible = false;
            _view.persistentLoginLayout.IsVisible = false;
        }

        // implementata
        public void ToLogin(object sender, EventArgs e)
        {
            // sender and e are unused, so code passes null for both.
            _view.switchToLoginLine.IsVisible = true;
            _view.switchToRegistrazioneLine.IsVisible = false;

            if (RuntimePlatform != Device.iOS)
            {
                _view.loginAppleLayout.IsVisible = false;
                _view.registerAppleLayout.IsVisible = false;
            }

            _view.accediLayout.IsVisible = true;
            _view.registratiLayout.IsVisible = false;
            _view.cambiaPasswordLayout.IsVisible = false;
        }

        // implementata
        public void ToRegistrazione(object sender, EventArgs e)
        {
            // The Apple layouts are left as they are. Only ToLogin and Init hide them.
            _view.switchToLoginLine.IsVisible = false;
            _view.switchToRegistrazioneLine.IsVisible = true;
            _view.accediLayout.IsVisible = false;
            _view.registratiLayout.IsVisible = true;
            _view.cambiaPasswordLayout.IsVisible = false;
        }
        
        // implementata
        public void ToModificaPassword(object sender, EventArgs e)
        {
            // Both tab underlines are hidden because this view belongs to neither tab.
            _view.switchToLoginLine.IsVisible = false;
            _view.switchToRegistrazioneLine.IsVisible = false;
            _view.accediLayout.IsVisible = false;
            _view.registratiLayout.IsVisible = false;
            _view.cambiaPasswordLayout.IsVisible = true;
        }

        // implementata
        public void ShowPasswordAccesso()
        {
            // IsPassword decides the branch, and the glyph follows it. Unmasking shows the second
            // glyph pair.
            if (_view.passwordClienteEditorLogin.IsPassword)
            {
                _view.passwordClienteEditorLogin.IsPassword = false;
                _view.showPasswordClienteLogin.Text = RuntimePlatform == "Android" ? "\uF070" : "\uE8F4";
            }

            else
            {
                _view.passwordClienteEditorLogin.IsPassword = true;
                _view.showPasswordClienteLogin.Text = RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            }
        }

        // implementata
        public void ShowPasswordRegistrazione()
        {
            if (_view.passwordClienteEditorRegister.IsPassword)
            {
                _view.passwordClienteEditorRegister.IsPassword = false;
                _view.showPasswordClienteRegister.Text = RuntimePlatform == "Android" ? "\uF070" : "\uE8F4";
            }

            else
            {
                _view.passwordClienteEditorRegister.IsPassword = true;
                _view.showPasswordClienteRegister.Text = RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            }
        }

        // implementata
        public void ShowConfermaPasswordRegistrazione()
        {
            if (_view.confermaPasswordClienteEditorRegister.IsPassword)
            {
                _view.confermaPasswordClienteEditorRegister.IsPassword = false;
                _view.showConfermaPasswordClienteRegister.Text = RuntimePlatform == "Android" ? "\uF070" : "\uE8F4";
            }

            else
            {
                _view.confermaPasswordClienteEditorRegister.IsPassword = true;
                _view.showConfermaPasswordClienteRegister.Text = RuntimePlatform == "Android" ? "\uF06E" : "\uE8F5";
            }
        }

        // implementata
        public async void DisplayAlert(string title, string message)
        {
            // async void: the caller does not wait for the alert to close.
            await _view.DisplayAlert(title, message, "Ok");
        }

        // implementata
        private void IndietroButton_Clicked(object sender, EventArgs e)
        {
            Back();
        }

        // implementata
        public void Back()
        {
            IsPersistent();
        }
    }
}
