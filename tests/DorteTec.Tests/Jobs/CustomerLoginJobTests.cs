using System.IO;
using System.Text.RegularExpressions;
using Android.Device;
using DorteTec.Droid;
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
            System.Environment.SetEnvironmentVariable("DEVICE_DATA", Directory.CreateTempSubdirectory().FullName);
            typeof(DorteTec.Models.DorteTecModel).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var links = new StringWriter();
            using var server = FirebaseServer.Start(port: 0, dataFile: null, log: links);
            using var screen = new Android.Device.Screen(TextWriter.Null);

            string shown = screen.Launch(new MainActivity(), Android.Device.Screen.LaunchIntent("Cliente", "Standard", server.Url));
            Assert.Contains("== LoginPage", shown);
            screen.Execute("answer Consenti");

            screen.Execute("tap switchToRegistrazioneButton");
            screen.Execute("type mailClienteEditorRegister anna@test.it");
            screen.Execute("type passwordClienteEditorRegister segreta12");
            screen.Execute("type confermaPasswordClienteEditorRegister segreta12");
            Assert.Contains("!! Alert", screen.Execute("tap registerClienteButton"));
            screen.Execute("answer Ok");
            screen.Execute("type passwordClienteEditorRegister Segreta12");
            screen.Execute("type confermaPasswordClienteEditorRegister Segreta12");
            screen.Execute("tap registerClienteButton");
            screen.Execute("answer Ok");

            screen.Execute("type mailClienteEditorLogin anna@test.it");
            screen.Execute("type passwordClienteEditorLogin Segreta12");
            Assert.Contains("!! Alert", screen.Execute("tap loginClienteButton"));
            screen.Execute("answer Ok");

            var link = Regex.Match(links.ToString(), @"http\S*verifyEmail\S*").Value;
            new System.Net.Http.HttpClient().GetStringAsync(link).Wait();
            screen.Execute("tap loginClienteButton");
            string profile = screen.Execute("show");
            Assert.Contains("== CompletaRegistrazionePage", profile);

            screen.Execute("type usernameEditorCompletaRegistrazione anna90");
            screen.Execute("type nomeEditorCompletaRegistrazione Anna");
            screen.Execute("tap avantiButton");
            var tree = JObject.Parse(new System.Net.Http.HttpClient().GetStringAsync(server.Url + ".json").Result);
            var cliente = (JObject)((JObject)tree["Utenti"]["Cliente"]).First.First;
            Assert.NotEqual("anna90", (string)cliente["NomeUtente"]);
            Assert.NotNull(tree["Utenti"]["Porco"]);
        }
    }
}
