/*
 * Wraps Google Sign-In through a GoogleApiClient that asks for an ID token, the email and the
 * profile scope. The constructor publishes the new object as the static Instance and replaces the
 * static client, so the newest GoogleManager owns the client that Login and Logout use. Login
 * starts the sign-in screen from MainActivity with request code 1 and then connects the client.
 * Logout signs out through a GoogleSignInClient built from the same options and disconnects.
 */
using System;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Auth.Api.SignIn;
using Android.OS;
using Android.Content;
using DorteTec.Services.Interfaces;
using static Android.Gms.Auth.Api.SignIn.GoogleSignInClient;
using Java.Lang;
using Android.Gms.Auth.Api;
using Android.App;

namespace DorteTec.Droid.Services
{
    public class GoogleManager : Java.Lang.Object, IGoogleManager, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        Context _context;
        static GoogleApiClient _googleApiClient { get; set; }
        GoogleSignInOptions _googleSignInOptions { get; set; }
        public static GoogleManager Instance { get; private set; }

        public GoogleManager()
        {
            _context = Android.App.Application.Context;
            Instance = this;
            _googleSignInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                .RequestIdToken("YOUR_WEB_CLIENT_ID.apps.googleusercontent.com")
                .RequestEmail()
                .Build();
            _googleApiClient = new GoogleApiClient.Builder(_context.ApplicationContext)
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .AddApi(Android.Gms.Auth.Api.Auth.GOOGLE_SIGN_IN_API, _googleSignInOptions)
                .AddScope(new Android.Gms.Common.Apis.Scope("profile"))
                .Build();
        }

        public void Login()
        {
            Intent signInIntent = Auth.GoogleSignInApi.GetSignInIntent(_googleApiClient);
            var activity = (MainActivity)Xamarin.Forms.Forms.Context;
            // The sign-in result comes back to MainActivity as an activity result tagged with
            // request code 1.
            activity.StartActivityForResult(signInIntent , 1);
            _googleApiClient.Connect();
        }
        public void Logout()
        {
            var SignInClient = GoogleSignIn.GetClient(_context, _googleSignInOptions);
            SignInClient?.SignOut();
            _googleApiClient.Disconnect();
        }
        /// <summary>
        /// These connection callbacks are required by the listener interfaces and take no action.
        /// </summary>
        public void OnConnected(Bundle connectionHint)
        {
        }
        public void OnConnectionSuspended(int cause)
        {
        }
        public void OnConnectionFailed(ConnectionResult result)
        {
        }
    }
}
