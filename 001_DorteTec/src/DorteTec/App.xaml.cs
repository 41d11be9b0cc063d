/*
 * Starts the app, chooses its first page and restores a saved login when one exists. The
 * constructor records version and type on the shared DorteTecModel singleton, subscribes to a push
 * topic chosen by version, and wires push handlers that copy notification data into the model's
 * deep-link fields. OnStart builds the first page for the AppType, then calls its Init with stored
 * mail and password, a stored provider name, or empty strings. OnResume refreshes the session and
 * opens the detail page once all three deep-link fields are set; OnAppLinkRequestReceived fills
 * those same fields from an incoming link.
 */
using FireAuth;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DorteTec {

    public partial class App : Application {

        public App(string dbPath, AppVersion version, AppType type) {
            // Set first because every later branch in this class reads version and type back from
            // the singleton.
            DorteTecModel.Instance.AppVersion = version;
            DorteTecModel.Instance.AppType = type;

            InitializeComponent();

            Authenticator = DependencyService.Get< IAuth >();
            Application.Current.On< iOS >().SetEnableAccessibilityScalingForNamedFontSizes(false);
            // Cliente and Manager subscribe to different topics; any other version subscribes to
            // none.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Cliente) {
                CrossFirebasePushNotification.Current.Subscribe("generale");
            }
            if (DorteTecModel.Instance.AppVersion == AppVersion.Manager) {
                CrossFirebasePushNotification.Current.Subscribe("generaleManager");
            }

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
                DorteTecModel.Instance.FCMToken = p.Token;

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) => {
            };

            // Only the keys "Stato", "Localita" and "Id" are read, and the fields are not cleared
            // first, so a notification missing a key keeps the earlier value for that field.
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) => {
                foreach (var data in p.Data) {
                    if (data.Key == "Stato") {
                        DorteTecModel.Instance.NazioneDeepLink = data.Value.ToString();
                    }
                    if (data.Key == "Localita") {
                        DorteTecModel.Instance.LocalitaDeepLink = data.Value.ToString();
                    }
                    if (data.Key == "Id") {
                        DorteTecModel.Instance.IdDeepLink = data.Value.ToString();
                    }
                }
                // DeepLink is marked only when all three fields are non-blank, but OnResume checks
                // the three fields themselves, not DeepLink.
                if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.NazioneDeepLink) &&
                    !string.IsNullOrWhiteSpace(DorteTecModel.Instance.LocalitaDeepLink) &&
                    !string.IsNullOrWhiteSpace(DorteTecModel.Instance.IdDeepLink)) {
                    DorteTecModel.Instance.DeepLink = "Notification";
                }
            };
        }
        private IAuth Authenticator;

        protected override async void OnStart() {
            if (DorteTecModel.Instance.AppType == AppType.Standard) {
                DorteTecModel.Instance.FirstPage = new FirstPage();
                // The cast needs FirstPage to hold exactly this page type; if AppType matches
                // neither branch, MainPage is not set here.
                MainPage = (FirstPage)DorteTecModel.Instance.FirstPage;

            } else if (DorteTecModel.Instance.AppType == AppType.Team) {
                DorteTecModel.Instance.FirstPage = new Views.Team.TeamFirstPage();
                MainPage = (Views.Team.TeamFirstPage)DorteTecModel.Instance.FirstPage;
            }

            // controlla che la connessione non sia assente
            if (CrossConnectivity.Current.IsConnected == false) {
                // NetworkError waits for the alert to close and then calls OnStart again, so
                // startup retries until a connection is found; the return keeps Init from running
                // while offline.
                NetworkError();
                return;
            }

            try {

                // A saved mail takes priority over Credentials; the password comes from
                // SecureStorage, and a blank mail or password falls back to an empty Init.
                if (Properties.ContainsKey("Mail")) {
                    string mail = (string)Properties["Mail"];
                    string password = await SecureStorage.GetAsync("Password");

                    if (!string.IsNullOrWhiteSpace(mail) && !string.IsNullOrWhiteSpace(password)) {
                        DorteTecModel.Instance.FirstPage.Init(mail, password);
                    } else {
                        DorteTecModel.Instance.FirstPage.Init("", "");
                    }

                } else if (Properties.ContainsKey("Credentials")) {
                    string properties = (string)Properties["Credentials"];

                    // Only "Google" and "Apple" start a provider login; any other stored value
                    // gets the empty Init.
                    switch (properties) {
                        case "Google":
                            DorteTecModel.Instance.FirstPage.Init("Google");
                            break;
                        case "Apple":
                            DorteTecModel.Instance.FirstPage.Init("Apple");
                            break;
                        default:
                            DorteTecModel.Instance.FirstPage.Init("", "");
                            break;
                    }
                } else {
                    DorteTecModel.Instance.FirstPage.Init("", "");
                }

            } catch (System.Exception) {
                // Any failure, such as a SecureStorage error or a non-string property, still
                // leaves the page initialised with empty credentials.
                DorteTecModel.Instance.FirstPage.Init("", "");
            }
        }

        /// <summary>
        /// Each retry runs the whole of OnStart, so a new first page is created every time.
        /// </summary>
        private async void NetworkError() {
            await Current.MainPage.DisplayAlert("Errore", "La connessione a internet sembra non essere sufficiente per poter utilizzare il servizio", "Riprova");
            OnStart();
        }

        protected override async void OnSleep() {
            // Sleeping only records a timestamp; nothing is refreshed until resume.
            DorteTecModel.Instance.UpdateTimestamp();
        }

        protected override async void OnResume() {
            try {
                // Token and data refresh need a connection, but the deep-link navigation below
                // runs either way.
                if (CrossConnectivity.Current.IsConnected) {
                    await DorteTecModel.Instance.AuthFirebase.RefreshToken();
                    if (DorteTecModel.Instance.AppVersion == AppVersion.Cliente && DorteTecModel.Instance.DBUtenti.CurrentCliente != null) {
                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiCliente(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id);
                        DorteTecModel.Instance.UpdateAllCliente();
                    }
                    if (DorteTecModel.Instance.AppVersion == AppVersion.Manager && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null) {
                        DorteTecModel.Instance.DBAnalytics.UpdateAccessiRistoratore(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
                        DorteTecModel.Instance.UpdateAllRistoratore();
                    }
                }

                // Opens the detail page only for a signed-in client; if the push throws, the catch
                // skips the reset, so the fields stay set and the next resume tries again.
                if (DorteTecModel.Instance.DBUtenti.CurrentCliente != null && !string.IsNullOrWhiteSpace(DorteTecModel.Instance.LocalitaDeepLink) && !string.IsNullOrWhiteSpace(DorteTecModel.Instance.IdDeepLink) && !string.IsNullOrWhiteSpace(DorteTecModel.Instance.NazioneDeepLink)) {
                    await Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(DorteTecModel.Instance.IdDeepLink, DorteTecModel.Instance.LocalitaDeepLink, DorteTecModel.Instance.NazioneDeepLink, false)));
                    // Clearing all four fields stops later resumes from reopening the same page.
                    DorteTecModel.Instance.IdDeepLink = "";
                    DorteTecModel.Instance.DeepLink = "";
                    DorteTecModel.Instance.NazioneDeepLink = "";
                    DorteTecModel.Instance.LocalitaDeepLink = "";
                }

            } catch (System.Exception) {}
        }

        protected override void OnAppLinkRequestReceived(System.Uri uri) {
            try {
                DorteTecModel.Instance.DeepLink = uri.ToString();
                var arrayPath = DorteTecModel.Instance.DeepLink.Split('/');
                // Takes the last path segment, keeps the part before the first '&' and splits on
                // "%3D"; for "x%3DA%26L%3DB%26ID%3D7" the parts are "x", "A%26L", "B%26ID" and
                // "7".
                var fullPath = arrayPath[arrayPath.Length - 1].Split('&')[0].Split(new string[] { "%3D" }, System.StringSplitOptions.None);
                // Removing "%26L" gives "A"; the double unescape decodes values that were
                // percent-encoded twice.
                DorteTecModel.Instance.NazioneDeepLink = System.Uri.UnescapeDataString(System.Uri.UnescapeDataString(fullPath[1].Replace("%26L", "")));
                DorteTecModel.Instance.LocalitaDeepLink = System.Uri.UnescapeDataString(System.Uri.UnescapeDataString(fullPath[2].Replace("%26ID", "")));
                // With fewer than four parts an index error is swallowed, leaving DeepLink set and
                // the fields partly updated.
                DorteTecModel.Instance.IdDeepLink = System.Uri.UnescapeDataString(System.Uri.UnescapeDataString(fullPath[3]));
            } catch (System.Exception) {}
        }
    }
}
