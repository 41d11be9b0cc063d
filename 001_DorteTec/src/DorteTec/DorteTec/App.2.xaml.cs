namespace DorteTec
{
    using System;
    using System.Resources;
    using DorteTec.Auth;
    using DorteTec.Models;
    using DorteTec.Services;
    using DorteTec.Views;
    using DorteTec.Resources;
    using Newtonsoft.Json;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using Xamarin.CommunityToolkit.Behaviors;
    using Xamarin.CommunityToolkit.UI;
    using System.Threading.Tasks;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        //===== Simulation flags (edit values only in this block before publish/debug) =====
        public bool SHOW_ONBOARDING_SIMULATION = true;
        /// <summary>
        /// These instance flags are read in the constructor; field initializers run before the
        /// constructor body, so the values written here are the ones in effect.
        /// </summary>
        public bool SHOW_PREREGISTER_SIMULATION = true;
        public bool SHOW_PROTOTYPE_ALERT_SIMULATION = true;

        public bool SHOW_SESSION_EXPIRED_SIMULATION = true; //It toggles the visibility of the session expiration popup in the login screen

        public bool SHOW_NEW_LOGIN = true;

        public bool HAS_ALWAYS_NEW_PASSWORD_ON_LOGIN = false;// To turn off the popup of the new login

        public bool HAS_FORCED_LOGOUT = false; // to save when a user used do a forced logout 

        public bool SHOW_LOGIN = true;

        public bool SHOW_DUMMY_DATA_APP_FIRST_CLIENT_TIME = false; // On the real client side, the first time is the Urban isle, with monday, wed
                                                                   //to true is the standard behaviour

        public static bool HAVE_YOU_SEEN_ONBOARDING = false; // A temportary variable for onboarding

        /// <summary>
        /// The static "seen" flags live only in memory, so every process start resets them to false
        /// until their setter runs.
        /// </summary>
        public static bool HAS_NEW_PASSWORD = false; // A temportary variable to test that the exchange pass windows never apperars a second time

        public static bool HAVE_YOU_SEEN_PREREGISTER_MESSAGE = false;

        public static bool HAVE_YOU_SEEN_PROTOTYPE_ALERT_MESSAGE = false;

        // significa if the users saw the cookiesBanner
        public static bool HAVE_YOU_SEEN_COOKIES_BANNER = false;

        /// <summary>
        /// This is only the starting value. The constructor overwrites it whenever any of the
        /// session, new-login or login flags is true.
        /// </summary>
        public static string StringLoader = "MainPage";

        public static void OnHaveYouSeenOnBoarding()
        {
            HAVE_YOU_SEEN_ONBOARDING = true;
        }

        public static void SaveThePass()
        {
            HAS_NEW_PASSWORD = true;
        }

        public static void SetHaveYouSeenPreRegisterMessage()
        {
            HAVE_YOU_SEEN_PREREGISTER_MESSAGE = true;
        }

        public static void SetHaveYouSeenPrototypeAlertMessage()
        {
            HAVE_YOU_SEEN_PROTOTYPE_ALERT_MESSAGE = true;
        }

        public static void SetHaveYouSeenCookiesBanner()
        {
            HAVE_YOU_SEEN_COOKIES_BANNER = true;
        }

        public void SetStringLoader(string state)
        {
            StringLoader = state;
        }

        public App()
        {
            InitializeComponent();
            //==================== onboarding e login
            if (SHOW_ONBOARDING_SIMULATION) SimulationSetHaveYouSeenOnBoarding();
            if (SHOW_PREREGISTER_SIMULATION) SimulationSetHaveYouSeenPreRegisterMessage();
            if (SHOW_PROTOTYPE_ALERT_SIMULATION) SimulationSetHaveYouSeenPrototypeAlertMessage();
            // Order matters here. These three calls each overwrite StringLoader, so the last
            // enabled one wins. With all flags true it ends as "isRegister". With only the session
            // flag true it stays "exitApp".
            if (SHOW_SESSION_EXPIRED_SIMULATION) SimulationShowSessionExpired();
            if (SHOW_NEW_LOGIN) SimulationShowNewLogin();
            if (SHOW_LOGIN) SimulationLoginOrRegister();
            if (SHOW_DUMMY_DATA_APP_FIRST_CLIENT_TIME) DataManager.SetSimulationDummyData();
        }

        protected override void OnStart()
        {
            SetThemeColors();
            // The renderer flag is applied only on Android; other platforms keep their default
            // renderers.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Device.SetFlags(new[] { "FastRenderers_Experimental" });
            }
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        public static void SimulationSetHaveYouSeenOnBoarding()
        {
            OnHaveYouSeenOnBoarding();

        }
        public static void SimulationSetHaveYouSeenPreRegisterMessage()
        {
            SetHaveYouSeenPreRegisterMessage();
        }
        public static void SimulationSetHaveYouSeenPrototypeAlertMessage()
        {
            SetHaveYouSeenPrototypeAlertMessage();
        }


        public static async void SimulationShowSessionExpired()
        {
            StringLoader = "exitApp";

        }
        //This shows the screen of the first login
        public static void SimulationShowNewLogin()
        {
            StringLoader = "isNewLogin";
        }
        //This shows the second login with "mail" as username and "pass" as password necessary to login
        public static void SimulationLoginOrRegister()
        {
            StringLoader = "isRegister";
            // dated 14/11/2024 the Users are managed by onboarding functions
        }
        public static void SimulationSendEmailForgotPass()
        {
            StringLoader = "isForgotPass";
            // dated 14/11/2024 the Users are managed by onboarding functions
        }

        public async Task<string> GetUserMail()
        {
            // A missing "User" entry gives null here instead of a deserialize attempt. The entry
            // is read from SecureStorage twice.
            User user = (await SecureStorage.GetAsync("User") != null) ? JsonConvert.DeserializeObject<User>(await SecureStorage.GetAsync("User"))
            : null;
            if (user != null)
            {
                return user.Email;
            }
            else
            {
                //se non c'è un utente loggato settiamo quello di default
                User usertemp = await new ApplicationService().GetUserByID("107");
                // With no stored user, the email comes from the user fetched by the fixed id. This
                // path therefore depends on that service call returning a user.
                return usertemp.Email;
            }
        }


        public static async Task ExitApp()
        {
            View customAlertView = new CustomAlert();
            // Current.MainPage must already be set. The alert is pushed as a modal on its
            // navigation stack, with "exitApp" passed as the choice.
            await Current.MainPage.Navigation.PushModalAsync(new CustomAlertView()
            {
                BindingContext = new CustomAlertViewModel(
                    Navigation: Current.MainPage.Navigation,
                    FieldCustomAlert: customAlertView as CustomAlert,
                    string_choice: "exitApp"
                    )
            });
        }

        public void SetThemeColors()
        {
        }
    }
}
