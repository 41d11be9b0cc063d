// Stand-in for Google Play services' sign-in (Android.Gms.Auth.Api, Android.Gms.Common): the device's account chooser and the Google ID token it issues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Device;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object { }
}

namespace Android.Gms.Common.Apis
{
    /// <summary>A scope asked for; the account chooser grants the profile whatever the scopes.</summary>
    public class Scope : Java.Lang.Object
    {
        /// <summary>
        /// The URI is dropped here, while the real Scope keeps it.
        /// </summary>
        public Scope(string scopeUri) { }
    }

    public class Api : Java.Lang.Object
    {
        internal Api() { }
    }

    public class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }
        public int StatusCode { get; }
        public bool IsSuccess => StatusCode == 0;
    }

    /// <summary>A client of Play services' APIs: keeps the options and scopes added and tells its listeners when it connects.</summary>
    public class GoogleApiClient : Java.Lang.Object
    {
        readonly List<IConnectionCallbacks> callbacks;
        internal readonly Android.Gms.Auth.Api.SignIn.GoogleSignInOptions SignInOptions;
        GoogleApiClient(Builder builder) { callbacks = builder.Callbacks; SignInOptions = builder.SignInOptions; }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            if (IsConnected) return;
            IsConnected = true;
            // Listeners are told at once, inside Connect, with a null hint, while the real client
            // connects asynchronously.
            foreach (var c in callbacks) c.OnConnected(null);
        }

        public void Disconnect() => IsConnected = false;

        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener : IJavaObject
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }

        public class Builder : Java.Lang.Object
        {
            internal readonly List<IConnectionCallbacks> Callbacks = new List<IConnectionCallbacks>();
            internal Android.Gms.Auth.Api.SignIn.GoogleSignInOptions SignInOptions;

            public Builder(Context context) { }
            public Builder AddConnectionCallbacks(IConnectionCallbacks listener) { Callbacks.Add(listener); return this; }
            /// <summary>
            /// The listener is dropped, so no failure is ever reported, unlike the real builder,
            /// which registers it.
            /// </summary>
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;
            public Builder AddApi(Api api, Android.Gms.Auth.Api.SignIn.GoogleSignInOptions options) { SignInOptions = options; return this; }
            public Builder AddScope(Scope scope) => this;
            public GoogleApiClient Build() => new GoogleApiClient(this);
        }
    }
}

namespace Android.Gms.Auth.Api
{
    using Android.Gms.Auth.Api.SignIn;
    using Android.Gms.Common.Apis;

    public static class Auth
    {
        public static readonly Api GOOGLE_SIGN_IN_API = new Api();
        public static readonly IGoogleSignInApi GoogleSignInApi = new GoogleSignInApi();
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    using Android.Gms.Common.Apis;

    public interface IGoogleSignInApi : IJavaObject
    {
        Intent GetSignInIntent(GoogleApiClient client);
        GoogleSignInResult GetSignInResultFromIntent(Intent data);
    }

    public class GoogleSignInOptions : Java.Lang.Object
    {
        public static readonly GoogleSignInOptions DefaultSignIn = new GoogleSignInOptions(null, false);
        GoogleSignInOptions(string serverClientId, bool email) { ServerClientId = serverClientId; RequestsEmail = email; }

        public string ServerClientId { get; }
        public bool RequestsEmail { get; }

        public class Builder : Java.Lang.Object
        {
            string serverClientId;
            bool email;
            public Builder(GoogleSignInOptions options) { serverClientId = options.ServerClientId; email = options.RequestsEmail; }
            public Builder RequestIdToken(string serverClientId) { this.serverClientId = serverClientId; return this; }
            public Builder RequestEmail() { email = true; return this; }
            public GoogleSignInOptions Build() => new GoogleSignInOptions(serverClientId, email);
        }
    }

    /// <summary>
    /// A Google account signed in on the device. <see cref="IdToken"/> (when the options request one) is a Google ID token:
    /// a JWT, unsigned (alg "none"), with iss https://accounts.google.com, aud (the server client id), sub (stable for the e-mail),
    /// email, email_verified, name, given_name, family_name, iat, exp.
    /// </summary>
    public class GoogleSignInAccount : Java.Lang.Object
    {
        internal GoogleSignInAccount(string email, string serverClientId)
        {
            Email = email;
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()));
            Id = "1" + string.Concat(hash.Take(10).Select(b => (b % 100).ToString("00")));
            // Names come from the local part of the e-mail, not from a profile as on a real
            // account: "first.second-third@x" gives GivenName "First" and FamilyName "Second
            // Third".
            var words = email.Split('@')[0].Split('.', '_', '-').Where(w => w.Length > 0).Select(w => char.ToUpper(w[0]) + w.Substring(1)).ToArray();
            GivenName = words.FirstOrDefault() ?? email;
            FamilyName = string.Join(" ", words.Skip(1));
            DisplayName = (GivenName + " " + FamilyName).Trim();
            if (serverClientId != null) IdToken = MakeIdToken(serverClientId);
        }

        public string Email { get; }
        public string Id { get; }
        public string IdToken { get; }
        public string DisplayName { get; }
        public string GivenName { get; }
        public string FamilyName { get; }

        string MakeIdToken(string audience)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new Dictionary<string, object>
            {
                ["iss"] = "https://accounts.google.com", ["aud"] = audience, ["sub"] = Id, ["email"] = Email, ["email_verified"] = true,
                ["name"] = DisplayName, ["given_name"] = GivenName, ["family_name"] = FamilyName, ["iat"] = now, ["exp"] = now + 3600,
            };
            // The token is unsigned (alg none, empty signature part), while real Google ID tokens
            // carry an RS256 signature.
            return Base64Url(new Dictionary<string, object> { ["alg"] = "none", ["typ"] = "JWT" }) + "." + Base64Url(claims) + ".";
        }

        static string Base64Url(object json) => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    public class GoogleSignInResult : Java.Lang.Object
    {
        internal GoogleSignInResult(GoogleSignInAccount account, int statusCode) { SignInAccount = account; Status = new Statuses(statusCode); }
        public GoogleSignInAccount SignInAccount { get; }
        public Statuses Status { get; }
        public bool IsSuccess => Status.IsSuccess;
    }

    public static class GoogleSignIn
    {
        internal static GoogleSignInAccount LastSignedIn;
        /// <summary>
        /// Context and options are ignored here, unlike the real method.
        /// </summary>
        public static GoogleSignInClient GetClient(Context context, GoogleSignInOptions options) => new GoogleSignInClient();
    }

    public class GoogleSignInClient : Java.Lang.Object
    {
        public Android.Gms.Tasks.Task SignOut()
        {
            GoogleSignIn.LastSignedIn = null;
            return new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null));
        }
    }

    /// <summary>The device's Google sign-in activity: the user picks an account (types its e-mail) or cancels.</summary>
    internal class GoogleSignInApi : Java.Lang.Object, IGoogleSignInApi
    {
        internal const string SignInAction = "com.google.android.gms.auth.GOOGLE_SIGN_IN";
        const string EmailExtra = "googleSignInAccount.email", ClientIdExtra = "googleSignInOptions.serverClientId";
        const int SignInCancelled = 12501;

        public Intent GetSignInIntent(GoogleApiClient client)
            => new Intent(SignInAction).PutExtra(ClientIdExtra, client.SignInOptions?.ServerClientId);

        internal static async Task<(Result, Intent)> RunAccountChooser(Intent request)
        {
            var email = await DeviceHooks.AskAsync("Scegli un account Google (e-mail)", "Annulla");
            if (email == null || !email.Contains('@')) return (Result.Canceled, null);
            return (Result.Ok, new Intent().PutExtra(EmailExtra, email).PutExtra(ClientIdExtra, request.GetStringExtra(ClientIdExtra)));
        }

        public GoogleSignInResult GetSignInResultFromIntent(Intent data)
        {
            var email = data?.GetStringExtra(EmailExtra);
            if (email == null) return new GoogleSignInResult(null, SignInCancelled);
            var account = new GoogleSignInAccount(email, data.GetStringExtra(ClientIdExtra));
            GoogleSignIn.LastSignedIn = account;
            return new GoogleSignInResult(account, 0);
        }
    }
}
