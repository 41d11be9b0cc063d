/*
 * End-to-end tests that drive the Team flavour of the customer app through scripted screen
 * commands: signing up, confirming the mail and completing the profile; finding a venue from the
 * home page and from search; and generating a coupon without a photo. Each test opens its own
 * CustomerSession, sends commands through Do, and checks the screen text it returns. Some tests
 * also read the server data back through app.Server.Get to confirm what was stored. The Screen
 * collection keeps these tests from running in parallel with other tests in that collection.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorteTec.Tests.Jobs
{
    [Collection("Screen")]
    public class TeamJobTests
    {
        [Fact]
        public void TeamRegistersVerifiesAndLogsIn()
        {
            using var app = new CustomerSession();
            Assert.Contains("== TeamLoginPage", app.Launch("Team"));
            app.Do("answer Consenti", "tap switchToRegistrazioneButton", "type mailClienteEditorRegister luca@test.it",
                "type passwordClienteEditorRegister Segreta12", "type confermaPasswordClienteEditorRegister Segreta12", "tap registerClienteButton", "answer Ok");
            // The links collected by the session during registration go to Harness.VerifyMail
            // before the first login is attempted.
            Harness.VerifyMail(app.Links);

            app.Do("type mailClienteEditorLogin luca@test.it", "type passwordClienteEditorLogin Segreta12");
            // A first login lands on the profile completion page, and the home page appears only
            // after a username is entered.
            Assert.Contains("== CompletaRegistrazionePage", app.Do("tap loginClienteButton"));
            app.Do("type usernameEditorCompletaRegistrazione luca88");
            Assert.Contains("== TeamClienteHomePage", app.Do("tap avantiButton"));
            // Assert.Single requires exactly one property under Utenti/Cliente, so completing the
            // profile must have stored a single customer record.
            Assert.Single((JObject)app.Server.Get("Utenti/Cliente"));
        }

        [Fact]
        public void TeamHomeSearchAndVenue()
        {
            using var app = new CustomerSession();
            Assert.Contains("Trattoria Da Gino", app.SignIn("Team"));
            Assert.Contains("== TeamDettaglioLocalePage", app.Do("tap Trattoria Da Gino"));
            app.Do("back", "tap Cerca", "type searchBarRisultato Gino");
            Assert.Contains("1 risultati visualizzati su 1", app.Do("enter searchBarRisultato"));
            Assert.Contains("== TeamDettaglioLocalePage", app.Do("tap Trattoria Da Gino"));
        }

        [Fact]
        public void TeamCouponWithoutPhoto()
        {
            using var app = new CustomerSession();
            app.SignIn("Team");
            Assert.Contains("Genera coupon", app.Do("tap Trattoria Da Gino", "tap Scatta"));
            Assert.Contains("Generazione del coupon riuscita", app.Do("tap shareButton"));
            // Single fails unless this user's StoriaLoader node holds exactly one child, which is
            // the coupon just generated.
            var loader = ((JObject)app.Server.Get($"StoriaLoader/{app.Uid}")).Properties().Single().Value;
            Assert.Equal("loc1", (string)loader["IDLocale"]);
            Assert.Equal("20%", (string)loader["ScontoAsString"]);
            // "-" is what gets stored in place of an image when no photo was taken.
            Assert.Equal("-", (string)loader["Immagine"]);
        }
    }
}
