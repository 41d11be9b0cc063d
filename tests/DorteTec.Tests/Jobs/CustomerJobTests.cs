/*
 * The fixture builds one server and one phone for the whole class, because xUnit shares an
 * IClassFixture instance among all the class's tests. It seeds the full tree, then signs in once
 * with Google and sets the username. Its device folder is reused on every Launch, so each test
 * restarts the app on the same phone with the saved sign-in. Home relaunches the app and answers
 * the account chooser. It also grants the permission if a dialog follows. Favourites, analytics
 * counts and stories written by one test stay on the server for the next one. The outdated-app
 * test instead uses its own CustomerSession.
 */
using System;
using System.IO;
using Firebase.Server;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace DorteTec.Tests.Jobs
{
    using Screen = Android.Device.Screen;

    /// <summary>
    /// Genova with two venues that have a discount every day, and a phone on which marco@gmail.com has signed in with Google
    /// for the first time and given a username (A4); each test starts the app again on that phone.
    /// </summary>
    public sealed class CustomerJobFixture : IDisposable
    {
        /// <summary>
        /// The log goes nowhere, because no test here needs a link that the server prints.
        /// </summary>
        public readonly FirebaseServer Server = FirebaseServer.Start(port: 0, dataFile: null, log: TextWriter.Null);
        /// <summary>
        /// This one folder is the phone's storage for every launch, so the Google sign-in is kept
        /// between tests.
        /// </summary>
        public readonly string Device = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Found once, after the first sign-in, by reading the only customer on the server.
        /// </summary>
        public readonly string Uid;

        // TipoPasto 2 Pranzo / 3 Aperitivo, Categorie 3 Trattoria / 1 Ristorante, TipiCucina 2 Mediterranea / 6 Sushi.
        static string Venue(string id, string nome, int pasto, int sconto, int categoria, int cucina, string lat) => $$"""
            {"IdLocale":"{{id}}","IdRistoratore":"{{id}}","NomeAttività":"{{nome}}","Immagine":"{{id}}.jpg","Via":"Via Roma 1, Genova",
             "Localita":"Genova","Area":"Città Metropolitana di Genova","Quartiere":"Centro","Nazione":"Italia","IsValid":true,
             "Pasti":[{"Id":"0","TipoPasto":{{pasto}},"Giorni":[1,2,3,4,5,6,7],"ScontoPercentuale":{{sconto}} }],"Categorie":[{{categoria}}],
             "TipiCucina":[{{cucina}}],"Instagram":"{{id}}","FasciaPrezzo":2,"Telefono":"0101234567","Latitudine":{{lat}},"Longitudine":8.94}
            """;

        public CustomerJobFixture()
        {
            // A put at the root replaces the whole tree. The first venue offers 20 on TipoPasto 2
            // (Pranzo), and the second offers 30 on TipoPasto 3 (Aperitivo).
            Server.Put("", JToken.Parse($$"""
                {"Localita":{"Italia":{"Genova":{"Nome":"Genova","Nazione":"Italia","Area":"Città Metropolitana di Genova","Latitudine":44.4056,"Longitudine":8.9463} } },
                 "Capoluoghi":{"Città Metropolitana di Genova":{"Localita":"Genova","Area":"Città Metropolitana di Genova"} },
                 "Versione":{"ClienteAndroid":1,"ClienteIos":1,"RistoratoreAndroid":1,"RistoratoreIos":1},
                 "Pesi":[{"Valore":8,"Nome":"DrinkOBibita"}],"Utenti":{"GoogleNetworkChecker":{"Valore":true} },
                 "InstagramLocale":{"gino":{"Nome":"https://www.instagram.com/gino"} },
                 "Locali":{"Italia":{"Genova":{"gino":{{Venue("gino", "Trattoria Da Gino", 2, 20, 3, 2, "44.407")}},"zen":{{Venue("zen", "Sushi Zen", 3, 30, 1, 6, "44.404")}} } } } }
                """));
            // This first screen exists only to sign in. The using statement disposes it when the
            // constructor ends.
            using var screen = Launch();
            foreach (var command in new[] { "answer Consenti", "tap loginGoogleButton", "answer marco@gmail.com" }) screen.Execute(command);
            // The first Google sign-in leaves a wait behind that never ends, so the app is never idle again: don't wait for it.
            screen.IdleTimeout = TimeSpan.FromSeconds(2);
            screen.Execute("type usernameEditorCompletaRegistrazione marco77");
            screen.Execute("tap avantiButton");
            // Reads the uid of the one customer that the Google sign-in created.
            Uid = ((JProperty)Server.Get("Utenti/Cliente").First).Name;
        }

        /// <summary>Starts the app on the phone, as a new process.</summary>
        public Screen Launch()
        {
            // Both variables are process-wide, and CustomerSession points DEVICE_DATA at its own
            // folder. They are set again on every launch so this phone's folder and location are
            // used.
            Environment.SetEnvironmentVariable("DEVICE_DATA", Device);
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "44.4056,8.9463");
            var screen = new Screen(TextWriter.Null);
            // The first output is dropped. Callers read the screen through their own commands.
            screen.Start("Cliente", "Standard", Server);
            return screen;
        }

        /// <summary>
        /// Only the server is released here.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }

    [Collection("Screen")]
    public class CustomerJobTests : IClassFixture<CustomerJobFixture>
    {
        readonly CustomerJobFixture phone;
        public CustomerJobTests(CustomerJobFixture phone) { this.phone = phone; }

        // The saved Google sign-in: pick the account again, then the home (the camera permission is asked once).
        Screen Home()
        {
            var screen = phone.Launch();
            // Whether a dialog follows the account choice depends on the saved state of the phone.
            // The permission is answered only when one is shown.
            if (screen.Execute("answer marco@gmail.com").Contains("!! Dialog")) screen.Execute("answer Consenti");
            return screen;
        }

        [Fact]
        public void GoogleLoginMakesTheCustomerAndSignsInAgainAtTheNextStart()
        {
            // The username is stored encrypted. Decrypted reads it with the user's key.
            Assert.Equal("marco77", phone.Server.Decrypted("Cliente", phone.Uid, "NomeUtente"));
            using var screen = phone.Launch();
            // With the saved Google sign-in, the restart first shows the account chooser and then
            // the home.
            Assert.Contains("!! Dialog \"Scegli un account Google", screen.Execute("show"));
            Assert.Contains("== ClienteHomePage", screen.Execute("answer marco@gmail.com"));
        }

        [Fact]
        public void AppLinkAndNotificationOpenTheVenueWhenTheAppComesBack()
        {
            using var screen = Home();
            // The count is read before the two returns to the foreground, so the test compares the
            // difference.
            int accessi = (int)phone.Server.Get("Analytics/AccessiCliente/" + phone.Uid)["Count"];
            screen.Execute("sleep");
            // In the encoded link, %3D is '=' and %26 is '&', so the inner query is N=Italia,
            // L=Genova and ID=zen. This opens the second venue.
            string linked = screen.Execute("link https://dortetec.page.link/?link=https://www.dortetec.it/?N%3DItalia%26L%3DGenova%26ID%3Dzen&apn=com.dortetec");
            Assert.Contains("#dettaglioNomeAttività \"Sushi Zen\"", linked);
            screen.Execute("back");
            screen.Execute("sleep");
            // The push gives country, city and id, and opens the first venue. The screen first
            // goes to sleep again so this is a second comeback.
            Assert.Contains("#dettaglioNomeAttività \"Trattoria Da Gino\"", screen.Execute("push Stato=Italia Localita=Genova Id=gino"));
            // Each of the two comebacks from sleep must add one access: if the count was 5, it
            // must now be 7.
            Assert.Equal(accessi + 2, (int)phone.Server.Get("Analytics/AccessiCliente/" + phone.Uid)["Count"]);
        }

        [Fact]
        public void HomeFeedShowsTheDiscountsOfTheAreaByMealAndCuisine()
        {
            using var screen = Home();
            string home = screen.Execute("show");
            // The pranzo row must list the first venue (TipoPasto 2), and the aperitivo row must
            // list the second (TipoPasto 3).
            Assert.Matches("#AllLocalePranzoView\\s+- StackLayout\\s+CachedImage \"gino.jpg\"", home);
            Assert.Matches("#AllLocaleAperitivoView\\s+- StackLayout\\s+CachedImage \"zen.jpg\"", home);
            Assert.Matches("#cucineResultView\\s+- StackLayout\\s+CachedImage \"zen.jpg\"", screen.Execute("tap Sushi"));
            // Opening the home must register a push token for the customer.
            Assert.NotNull(phone.Server.Get("FCMToken/Cliente/" + phone.Uid)["Nome"]);
            Assert.Contains("== DettaglioLocalePage", screen.Execute("tap \"Trattoria Da Gino\""));
        }

        [Fact]
        public void AnOutdatedAppAsksForTheUpdateAndShowsNoFeed()
        {
            using var app = new CustomerSession();
            // The server now expects version 2, so the installed app is outdated.
            app.Server.Put("Versione/ClienteAndroid", 2);
            string home = app.SignIn();
            // SignIn returns the home output, which must hold the update alert and no venue.
            Assert.Contains("!! Alert \"Ops!\" \"Abbiamo introdotto un aggiornamento", home);
            Assert.DoesNotContain("Trattoria Da Gino", home);
        }

        [Fact]
        public void SearchFindsVenuesByNameInTheListAndOnTheMap()
        {
            using var screen = Home();
            screen.Execute("tap Cerca");
            screen.Execute("type searchBarRisultato gino");
            // Pressing enter runs the search. Only the venue whose name matches "gino" must be
            // listed.
            string list = screen.Execute("enter searchBarRisultato");
            Assert.Contains("\"Trattoria Da Gino\"", list);
            Assert.DoesNotContain("Sushi Zen", list);
            // The map view shows a pin labelled with the venue's discount, 20%.
            Assert.Contains("- Pin \"20%\"", screen.Execute("tap mapLabel"));
            Assert.Contains("== DettaglioLocalePage", screen.Execute("tap \"Trattoria Da Gino\""));
        }

        [Fact]
        public void VenueDetailSavesTheFavouriteAndOpensLinkInstagramCallAndMap()
        {
            using var screen = Home();
            screen.Execute("tap \"Trattoria Da Gino\"");
            // Saving the favourite shows an alert, and the alert is closed before the next icon is
            // tapped.
            Assert.Contains("!! Alert \"Preferiti\"", screen.Execute("tap preferitoIcona"));
            screen.Execute("answer Ok");
            Assert.Contains(">> Toast", screen.Execute("tap condividiIcona"));
            Assert.Contains(">> Browser https://www.instagram.com/gino", screen.Execute("tap instagramIcona"));
            Assert.Contains(">> Chiamata 0101234567", screen.Execute("tap Chiama"));
            Assert.Contains(">> Mappa", screen.Execute("tap Trova"));
            // The favourite is stored under the customer with the venue id as its value.
            Assert.Equal("gino", (string)phone.Server.Get($"Preferiti/{phone.Uid}/gino")["Nome"]);
            // Opening the detail page must count at least one view for the venue and the customer.
            Assert.True((int)phone.Server.Get($"Analytics/VisualizzazioniLocale/gino/{phone.Uid}")["Count"] > 0);
        }

        [Fact]
        public void PhotoStoryIsSharedAndUploadedForTheVenuesMeal()
        {
            var photos = Directory.CreateTempSubdirectory().FullName;
            // Writes a small JPEG into a temp folder that the phone's photo picker reads from.
            using (var image = new Image<Rgba32>(64, 48, new Rgba32(200, 120, 30))) image.SaveAsJpeg(Path.Combine(photos, "piatto.jpg"));
            // DEVICE_PHOTOS points at that folder until the end of the test, and then gets its
            // previous value back.
            using var setting = Harness.Device("DEVICE_PHOTOS", photos);
            using var screen = Home();
            foreach (var command in new[] { "tap Scatta", "tap scatta.png", "answer piatto.jpg", "tap PubblicaButton" }) screen.Execute(command);
            // Picking the second venue must select its 30% discount for the story.
            Assert.Contains("#selectedSconto \"30%\"", screen.Execute("tap \"Sushi Zen\""));
            Assert.Contains(">> [com.instagram.android]", screen.Execute("tap \"Condividi storia\""));
            // The uploaded story is the first child under the customer's StoriaLoader node.
            var storia = phone.Server.Get("StoriaLoader/" + phone.Uid).First.First;
            Assert.Equal(("zen", 3, "30%"), ((string)storia["IDLocale"], (int)storia["TipoPasto"], (string)storia["ScontoAsString"]));
            // The stored image URL must serve the JPEG. A JPEG file starts with the byte 0xFF.
            Assert.Equal(0xFF, Harness.Http.GetByteArrayAsync((string)storia["Immagine"]).Result[0]);
        }
    }
}
