/*
 * Android entry activity. OnCreate stores itself in Instance, initializes Essentials, Forms and
 * Maps, and configures Firebase from the launch Intent's extras. It then registers platform
 * services and loads App with a local database path and the variant and type read from the extras.
 * OnActivityResult finishes Google sign-in: for GoogleSignInRequest it exchanges the Google ID
 * token for a Firebase credential. It then writes Uid, Email and the login status into
 * DorteTecModel, where shared code reads them.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Auth.Api;
using Android.OS;
using DorteTec.Droid.Services;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Services.Interfaces;
using DorteTec.Utils;
using Firebase;
using Firebase.Auth;
using Xamarin.Forms;

namespace DorteTec.Droid
{
    [Activity(Label = "DorteTec", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Request code that OnActivityResult matches to recognize the Google sign-in result and
        /// ignore every other result.
        /// </summary>
        public const int GoogleSignInRequest = 1;

        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before LoadApplication, so code run while the app loads can already reach the
            // activity.
            Instance = this;

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);

            // FirebaseSettings is filled first because the options builder below reads its
            // properties. A missing extra arrives as null.
            FirebaseSettings.Init(Intent.GetStringExtra("FirebaseProjectId"), Intent.GetStringExtra("FirebaseAppId"),
                Intent.GetStringExtra("FirebaseApiKey"), Intent.GetStringExtra("FirebaseDbUrl"), Intent.GetStringExtra("FirebaseStorageUrl"));
            FirebaseApp.InitializeApp(this, new FirebaseOptions.Builder()
                .SetProjectId(FirebaseSettings.ProjectID)
                .SetApplicationId(FirebaseSettings.ApplicationID)
                .SetApiKey(FirebaseSettings.ApiKey)
                .SetDatabaseUrl(FirebaseSettings.DBUrl)
                .SetStorageBucket(FirebaseSettings.StorageUrl)
                .Build());

            // Registered before LoadApplication, so shared code can resolve these services from
            // its first page on.
            DependencyService.Register<FireAuth.IAuth, FirebaseAuthenticator>();
            DependencyService.Register<IGalleryService, GalleryService>();
            DependencyService.Register<IInstagramService, InstagramService>();

            // A missing or unparseable extra falls back to Cliente and Standard. Alias names parse
            // too, e.g. "Ristoratore" yields Manager.
            var version = Enum.TryParse(Intent.GetStringExtra("AppVersion"), out AppVersion v) ? v : AppVersion.Cliente;
            var type = Enum.TryParse(Intent.GetStringExtra("AppType"), out AppType t) ? t : AppType.Standard;
            string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "dortetec.db3");
            LoadApplication(new App(dbPath, version, type));
        }

        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Results for any other request code get only the base handling.
            if (requestCode != GoogleSignInRequest) return;

            var result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
            // A cancelled or failed sign-in sets Failure without a message, unlike the exception
            // path below.
            if (result == null || !result.IsSuccess)
            {
                DorteTecModel.Instance.GoogleLoginStatus = GoogleLoginStatus.Failure;
                return;
            }
            try
            {
                var credential = GoogleAuthProvider.GetCredential(result.SignInAccount.IdToken, null);
                var auth = await FirebaseAuth.Instance.SignInWithCredentialAsync(credential);
                // Uid and Email are stored before the status turns to Success, so code that reacts
                // to the status finds them already set.
                DorteTecModel.Instance.Uid = auth.User.Uid;
                DorteTecModel.Instance.Email = auth.User.Email;
                DorteTecModel.Instance.GoogleLoginStatus = GoogleLoginStatus.Success;
            }
            catch (Exception e)
            {
                // The error text is stored before the status turns to Failure, for the same
                // reason.
                DorteTecModel.Instance.GoogleLoginError = e.Message;
                DorteTecModel.Instance.GoogleLoginStatus = GoogleLoginStatus.Failure;
            }
        }
    }
}
