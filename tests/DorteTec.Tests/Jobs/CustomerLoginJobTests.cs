/*
 * Drives a whole customer registration on a fresh device against its own server. The server log
 * goes to a writer so the verification link can be opened partway through. The test checks three
 * refusals along the way: a password the app rejects, a login before verification, and the profile
 * page after it. At the end it reads the username and first name back decrypted.
 */
using System.IO;
using Firebase.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorteTec.Tests.Jobs
{
    [Collection("Screen")]
    public class CustomerLoginJobTests
    {
        [Fact]
        public void RegisterVerifyLoginAndCompleteTheProfile()
        {
            // A new temp folder, so the app starts with no saved account.
            System.Environment.SetEnvironmentVariable("DEVICE_DATA", Directory.CreateTempSubdirectory().FullName);
            // The server prints the verification link here, and VerifyMail reads it later.
            var links = new StringWriter();
            using var server = FirebaseServer.Start(port: 0, dataFile: null, log: links);
            using var screen = new Android.Device.Screen(TextWriter.Null);

            string shown = screen.Start("Cliente", "Standard", server);
            Assert.Contains("== LoginPage", shown);
            screen.Execute("answer Consenti");

            screen.Execute("tap switchToRegistrazioneButton");
            screen.Execute("type mailClienteEditorRegister anna@test.it");
            screen.Execute("type passwordClienteEditorRegister segreta12");
            screen.Execute("type confermaPasswordClienteEditorRegister segreta12");
            // The all-lowercase password is expected to raise an alert. The retry with a capital
            // letter is then accepted.
            Assert.Contains("!! Alert", screen.Execute("tap registerClienteButton"));
            screen.Execute("answer Ok");
            screen.Execute("type passwordClienteEditorRegister Segreta12");
            screen.Execute("type confermaPasswordClienteEditorRegister Segreta12");
            screen.Execute("tap registerClienteButton");
            screen.Execute("answer Ok");

            screen.Execute("type mailClienteEditorLogin anna@test.it");
            screen.Execute("type passwordClienteEditorLogin Segreta12");
            // Logging in before the e-mail is verified must be refused with an alert.
            Assert.Contains("!! Alert", screen.Execute("tap loginClienteButton"));
            screen.Execute("answer Ok");

            Harness.VerifyMail(links);
            // After the link is opened, the same login succeeds and leads to profile completion.
            screen.Execute("tap loginClienteButton");
            string profile = screen.Execute("show");
            Assert.Contains("== CompletaRegistrazionePage", profile);

            screen.Execute("type usernameEditorCompletaRegistrazione anna90");
            screen.Execute("type nomeEditorCompletaRegistrazione Anna");
            screen.Execute("tap avantiButton");
            // Only one customer exists on this server, so its key is the new user's uid.
            string uid = ((JProperty)server.Get("Utenti/Cliente").First).Name;
            Assert.Equal(("anna90", "Anna"), (server.Decrypted("Cliente", uid, "NomeUtente"), server.Decrypted("Cliente", uid, "Nome")));
        }
    }
}
