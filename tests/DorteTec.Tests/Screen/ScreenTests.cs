using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace DorteTec.Tests.Screen
{
    [Collection("Application")]
    public class ScreenTests
    {
        static string Start(Android.Device.Screen screen, View content) =>
            screen.Run(() => new Application().MainPage = new ContentPage { Title = "Prova", Content = content });

        [Fact]
        public void CommandsFindTheirTargetByNameAutomationIdOrText()
        {
            var taps = "";
            var byName = new Button { Text = "Salva", StyleId = "saveButton" };
            var byId = new Button { Text = "Invia", AutomationId = "sendId" };
            var byText = new Label { Text = "Apri dettagli" };
            byName.Clicked += (s, e) => taps += "N";
            byId.Clicked += (s, e) => taps += "I";
            byText.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => taps += "T") });
            var entry = new Entry { Placeholder = "Email" };
            using var screen = new Android.Device.Screen(TextWriter.Null);
            Assert.Contains("  Button #saveButton \"Salva\"", Start(screen, new StackLayout { Children = { byName, byId, byText, entry } }));
            screen.Execute("tap saveButton");
            screen.Execute("tap sendId");
            screen.Execute("tap dettagli");
            Assert.Equal("NIT", taps);
            Assert.Contains("Entry \"mario@x.it\" (Email)", screen.Execute("type Email mario@x.it"));
            Assert.StartsWith("??", screen.Execute("tap nessuno"));
        }

        [Fact]
        public void AnAwaitedAlertReceivesTheTypedAnswer()
        {
            var button = new Button { Text = "Elimina" };
            var label = new Label { Text = "-" };
            button.Clicked += async (s, e) => label.Text = await ((Page)button.Parent.Parent).DisplayAlert("Elimina", "Sicuro?", "Sì", "No") ? "eliminato" : "tenuto";
            using var screen = new Android.Device.Screen(TextWriter.Null);
            Start(screen, new StackLayout { Children = { button, label } });
            Assert.EndsWith("!! Alert \"Elimina\" \"Sicuro?\" [Sì | No]\n", screen.Execute("tap Elimina"));
            var shown = screen.Execute("answer No");
            Assert.Contains("Label \"tenuto\"", shown);
            Assert.DoesNotContain("!!", shown);
        }

        [Fact]
        public void TheScreenPrintsOnceAwaitedWorkHasFinished()
        {
            var listener = new HttpListener();
            var url = $"http://127.0.0.1:{new System.Random().Next(20000, 40000)}/";
            listener.Prefixes.Add(url);
            listener.Start();
            _ = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                await Task.Delay(800);
                context.Response.Close();
            });
            var button = new Button { Text = "Carica" };
            var label = new Label { Text = "-" };
            button.Clicked += async (s, e) =>
            {
                for (int i = 0; i < 6; i++) await Task.Delay(100);
                await Task.Run(() => Thread.Sleep(600));
                await new HttpClient().GetAsync(url);
                label.Text = "caricato";
            };
            using var screen = new Android.Device.Screen(TextWriter.Null);
            Start(screen, new StackLayout { Children = { button, label } });
            Assert.Contains("Label \"caricato\"", screen.Execute("tap Carica"));
            listener.Close();
        }
    }
}
