using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using DorteTec.Droid;
using DorteTec.Models;
using DorteTec.Utils;
using Firebase.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorteTec.Tests.Jobs
{
    using Screen = Android.Device.Screen;

    /// <summary>What the job tests share: the app's start, the Firebase stand-in's paths, and device settings put back after a test.</summary>
    static class Harness
    {
        public static readonly HttpClient Http = new HttpClient();

        /// <summary>Starts the app as the launcher does, as a new process: no model left from an earlier start.</summary>
        public static string Start(this Screen screen, string version, string type, FirebaseServer server)
        {
            // Clears the model's static singleton by reflection. Without this, a model built by an
            // earlier test in the same process would carry over. The field name must match the
            // model's.
            typeof(DorteTecModel).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return screen.Launch(new MainActivity(), Screen.LaunchIntent(version, type, server.Url));
        }

        /// <summary>
        /// Firebase REST paths end in ".json". An empty path reads the whole tree.
        /// </summary>
        public static JToken Get(this FirebaseServer server, string path) => JToken.Parse(Http.GetStringAsync(server.Url + path + ".json").Result);

        /// <summary>
        /// PUT replaces whatever is stored at the path. A failed request throws.
        /// </summary>
        public static void Put(this FirebaseServer server, string path, object value) =>
            Http.PutAsync(server.Url + path + ".json", new StringContent(JsonConvert.SerializeObject(value))).Result.EnsureSuccessStatusCode();

        /// <summary>An Auth request (signUp, signInWithPassword, sendOobCode, ...); its reply.</summary>
        public static JObject Auth(this FirebaseServer server, string operation, object body) => JObject.Parse(Http.PostAsync(
            server.Url + "identitytoolkit.googleapis.com/v1/accounts:" + operation, new StringContent(JsonConvert.SerializeObject(body))).Result.Content.ReadAsStringAsync().Result);

        /// <summary>Opens the e-mail verification link that the server printed.</summary>
        public static void VerifyMail(StringWriter links) => Http.GetStringAsync(Regex.Match(links.ToString(), @"http\S*verifyEmail\S*").Value).Wait();

        /// <summary>A user's personal field, decrypted with the user's key (Utenti/Porco/{uid}).</summary>
        public static string Decrypted(this FirebaseServer server, string user, string uid, string field) =>
            Crypto.Decrypt((string)server.Get($"Utenti/{user}/{uid}/{field}"), (string)server.Get($"Utenti/Porco/{uid}/Nome"));

        /// <summary>Sets a device setting (an environment variable) until disposed, which puts the previous value back.</summary>
        public static IDisposable Device(string name, string value)
        {
            // Captures the previous value, which is null if the variable was unset.
            var restore = new Restore(name, Environment.GetEnvironmentVariable(name));
            Environment.SetEnvironmentVariable(name, value);
            return restore;
        }

        sealed class Restore(string name, string value) : IDisposable
        {
            /// <summary>
            /// Setting null removes the variable, so a variable that was unset before ends up unset
            /// again.
            /// </summary>
            public void Dispose() => Environment.SetEnvironmentVariable(name, value);
        }
    }
}
