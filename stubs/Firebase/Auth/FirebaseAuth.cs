// Stand-in for the Firebase Android SDK's Firebase.Auth: e-mail/password and Google accounts, over Firebase Authentication's REST API.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    /// <summary>
    /// Signs accounts up and in by posting JSON to the Auth server's accounts endpoints and keeps
    /// the answer as the current user, whose ID and refresh tokens stay in its FirebaseUser. The ID
    /// token is renewed through the token endpoint once it is due: an expiresIn of 3600 gives 3300
    /// seconds. Credentials carry a sign-in operation and body, used both to sign in and to
    /// reauthenticate. Every error answer becomes one FirebaseAuthException holding the server's
    /// message code.
    /// </summary>
    public class FirebaseAuth : Java.Lang.Object
    {
        static readonly HttpClient Http = new HttpClient();
        static FirebaseAuth instance;
        readonly FirebaseApp app;

        FirebaseAuth(FirebaseApp app) { this.app = app; }

        /// <summary>The default app's Auth.</summary>
        public static FirebaseAuth Instance
        {
            get
            {
                var app = FirebaseApp.Instance;
                return instance?.app == app ? instance : instance = new FirebaseAuth(app);
            }
        }

        /// <summary>The signed-in user, or null.</summary>
        public FirebaseUser CurrentUser { get; private set; }

        public Task<IAuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password)
            => SignIn("signUp", new JObject { ["email"] = email, ["password"] = password, ["returnSecureToken"] = true });

        public Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
            => SignIn("signInWithPassword", new JObject { ["email"] = email, ["password"] = password, ["returnSecureToken"] = true });

        public Task<IAuthResult> SignInWithCredentialAsync(AuthCredential credential) => SignIn(credential.Operation, credential.Body);

        public Android.Gms.Tasks.Task SendPasswordResetEmail(string email)
            => Play(async () => { await Accounts("sendOobCode", new JObject { ["requestType"] = "PASSWORD_RESET", ["email"] = email }).ConfigureAwait(false); return null; });

        /// <summary>
        /// The signed-in user is held only in memory, so a new process starts signed out, unlike
        /// the Android SDK, which keeps the user across launches.
        /// </summary>
        public void SignOut() => CurrentUser = null;

        async Task<IAuthResult> SignIn(string operation, JObject body)
        {
            var answer = await Accounts(operation, body).ConfigureAwait(false);
            CurrentUser = new FirebaseUser(this, answer);
            return new AuthResult(CurrentUser);
        }

        internal static Android.Gms.Tasks.Task Play(Func<Task<Java.Lang.Object>> work) => new Android.Gms.Tasks.Task(work());

        internal Task<JObject> Accounts(string operation, JObject body)
            => Post("identitytoolkit.googleapis.com/v1/accounts:" + operation, new StringContent(body.ToString(), Encoding.UTF8, "application/json"));

        /// <summary>Posts to the Auth server (the database URL's host) and returns its JSON answer; an error answer throws its message.</summary>
        internal async Task<JObject> Post(string endpoint, HttpContent content)
        {
            string url = new Uri(app.Options.DatabaseUrl).GetLeftPart(UriPartial.Authority) + "/" + endpoint + "?key=" + Uri.EscapeDataString(app.Options.ApiKey ?? "");
            using var response = await Http.PostAsync(url, content).ConfigureAwait(false);
            var json = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            if (!response.IsSuccessStatusCode) throw new FirebaseAuthException((string)json["error"]?["message"] ?? response.ReasonPhrase);
            return json;
        }
    }

    public interface IAuthResult : Android.Runtime.IJavaObject
    {
        FirebaseUser User { get; }
    }

    class AuthResult : Java.Lang.Object, IAuthResult
    {
        public AuthResult(FirebaseUser user) { User = user; }
        public FirebaseUser User { get; }
    }

    /// <summary>A signed-in account with its ID token (valid for an hour, refreshed with the refresh token).</summary>
    public class FirebaseUser : Java.Lang.Object
    {
        readonly FirebaseAuth auth;
        string idToken, refreshToken;
        DateTime expires;

        internal FirebaseUser(FirebaseAuth auth, JObject answer)
        {
            this.auth = auth;
            Uid = (string)answer["localId"];
            Email = (string)answer["email"];
            IsEmailVerified = (bool?)answer["emailVerified"] ?? false;
            SetTokens((string)answer["idToken"], (string)answer["refreshToken"], (string)answer["expiresIn"]);
        }

        public string Uid { get; }
        public string Email { get; }
        public bool IsEmailVerified { get; }

        /// <summary>Has the server send the verification link (printed on its console).</summary>
        public Android.Gms.Tasks.Task SendEmailVerification()
            => FirebaseAuth.Play(async () =>
            {
                await auth.Accounts("sendOobCode", new JObject { ["requestType"] = "VERIFY_EMAIL", ["idToken"] = await Token(false).ConfigureAwait(false) }).ConfigureAwait(false);
                return null;
            });

        /// <summary>A task giving a <see cref="GetTokenResult"/>.</summary>
        public Android.Gms.Tasks.Task GetIdToken(bool forceRefresh) => FirebaseAuth.Play(async () => new GetTokenResult(await Token(forceRefresh).ConfigureAwait(false)));

        /// <summary>Signs the account in again with the credential and takes its new tokens; another account's credential fails.</summary>
        public Android.Gms.Tasks.Task Reauthenticate(AuthCredential credential)
            => FirebaseAuth.Play(async () =>
            {
                var answer = await auth.Accounts(credential.Operation, credential.Body).ConfigureAwait(false);
                if ((string)answer["localId"] != Uid) throw new FirebaseAuthException("USER_MISMATCH");
                SetTokens((string)answer["idToken"], (string)answer["refreshToken"], (string)answer["expiresIn"]);
                return null;
            });

        /// <summary>Deletes the account and signs it out.</summary>
        public async Task DeleteAsync()
        {
            await auth.Accounts("delete", new JObject { ["idToken"] = await Token(false).ConfigureAwait(false) }).ConfigureAwait(false);
            if (auth.CurrentUser == this) auth.SignOut();
        }

        async Task<string> Token(bool forceRefresh)
        {
            if (forceRefresh || DateTime.UtcNow >= expires)
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = refreshToken });
                var answer = await auth.Post("securetoken.googleapis.com/v1/token", form).ConfigureAwait(false);
                SetTokens((string)answer["id_token"], (string)answer["refresh_token"], (string)answer["expires_in"]);
            }
            return idToken;
        }

        void SetTokens(string id, string refresh, string expiresIn)
        {
            idToken = id;
            refreshToken = refresh;
            expires = DateTime.UtcNow.AddSeconds(int.Parse(expiresIn) - 300);
        }
    }

    public class GetTokenResult : Java.Lang.Object
    {
        internal GetTokenResult(string token) { Token = token; }
        public string Token { get; }
    }

    /// <summary>A credential: the Auth server's sign-in operation and its request body.</summary>
    public class AuthCredential : Java.Lang.Object
    {
        internal AuthCredential(string operation, JObject body) { Operation = operation; Body = body; }
        internal string Operation { get; }
        internal JObject Body { get; }
    }

    public static class GoogleAuthProvider
    {
        /// <summary>A credential from the Google account's ID token (its email claim names the account).</summary>
        public static AuthCredential GetCredential(string idToken, string accessToken) => new AuthCredential("signInWithIdp", new JObject
        {
            ["postBody"] = "id_token=" + Uri.EscapeDataString(idToken ?? "") + "&providerId=google.com",
            ["requestUri"] = "http://localhost", ["returnSecureToken"] = true,
        });
    }

    public static class EmailAuthProvider
    {
        public static AuthCredential GetCredential(string email, string password)
            => new AuthCredential("signInWithPassword", new JObject { ["email"] = email, ["password"] = password, ["returnSecureToken"] = true });
    }

    /// <summary>An error answered by Firebase Authentication; the message is its code, e.g. EMAIL_EXISTS, INVALID_PASSWORD.</summary>
    public class FirebaseAuthException : Java.Lang.Exception
    {
        internal FirebaseAuthException(string message) : base(message) { }
    }
}
