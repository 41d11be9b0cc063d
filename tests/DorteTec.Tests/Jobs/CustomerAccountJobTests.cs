/*
 * Each test builds a CustomerSession and then drives the customer app through text commands on the
 * Screen. A session prepares a fresh device folder, a location near Genova, and a local
 * FirebaseServer seeded with the version node and one valid venue. SignIn creates and verifies an
 * account through Auth calls before the app starts, so the login screen accepts it at once. Tests
 * then seed extra nodes, run commands, and read the server back to check what the app wrote. The
 * "Screen" collection keeps these tests from running in parallel with the other job classes, since
 * they all change process-wide environment variables.
 */
using System;
using System.IO;
using System.Net.Http;
using DorteTec.Utils.Extensions;
using Firebase.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorteTec.Tests.Jobs
{
    /// <summary>A customer's app on a fresh device against its own Firebase stand-in, with one valid venue in Genova.</summary>
    sealed class CustomerSession : IDisposable
    {
        /// <summary>
        /// Collects what the server prints. VerifyMail and the reset-password check both search it
        /// for the links they need.
        /// </summary>
        public readonly StringWriter Links = new StringWriter();
        public readonly FirebaseServer Server;
        /// <summary>
        /// Null until Launch is called, which is why Dispose uses the null-conditional call.
        /// </summary>
        public Android.Device.Screen Screen;
        /// <summary>
        /// Set only by SignIn, from the localId of the signUp reply. Tests use it to build the
        /// per-user node paths.
        /// </summary>
        public string Uid;

        public CustomerSession()
        {
            // A new temp folder per session means no saved login or image is left over from
            // another test.
            Environment.SetEnvironmentVariable("DEVICE_DATA", Directory.CreateTempSubdirectory().FullName);
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "44.4056,8.9463");
            Server = FirebaseServer.Start(port: 0, dataFile: null, log: Links);
            // Every platform version is set to 1, and the app runs normally. One test raises
            // ClienteAndroid to 2 to get the update alert instead of the feed.
            Server.Put("Versione", new { ClienteAndroid = 1, ClienteIos = 1, RistoratoreAndroid = 1, RistoratoreIos = 1 });
            // The venue is valid and has a 20 discount on every day (1 to 7) for TipoPasto 4,
            // which the photo test expects to be shown as "Cena".
            Server.Put("Locali/Italia/Genova/loc1", new
            {
                IdLocale = "loc1", NomeAttività = "Trattoria Da Gino", Via = "Via Roma 1", Localita = "Genova", Area = "Città Metropolitana di Genova",
                Quartiere = "Centro", Nazione = "Italia", IsValid = true, Instagram = "", Telefono = "0101234567", Latitudine = 44.407, Longitudine = 8.934,
                Pasti = new[] { new { Id = "0", TipoPasto = 4, Giorni = new[] { 1, 2, 3, 4, 5, 6, 7 }, ScontoPercentuale = 20 } },
            });
        }

        /// <summary>
        /// Each launch gets a new Screen and returns what the app shows first. The previous Screen
        /// is not disposed here.
        /// </summary>
        public string Launch(string type)
        {
            Screen = new Android.Device.Screen(TextWriter.Null);
            return Screen.Start("Cliente", type, Server);
        }

        /// <summary>
        /// Runs the commands in order and returns only the last command's output. It returns null
        /// when no command is given.
        /// </summary>
        public string Do(params string[] commands)
        {
            string shown = null;
            foreach (var command in commands) shown = Screen.Execute(command);
            return shown;
        }

        /// <summary>A verified account logs in on the screen and completes its profile (username anna90): the home is shown.</summary>
        public string SignIn(string type = "Standard")
        {
            // The account is created on the server directly, so the test does not go through the
            // registration screens.
            var account = Server.Auth("signUp", new { email = "anna@test.it", password = "Segreta12", returnSecureToken = true });
            Uid = (string)account["localId"];
            // Asking for the verification mail makes the server print the verifyEmail link into
            // Links. VerifyMail must come after this call or it finds no link.
            Server.Auth("sendOobCode", new { requestType = "VERIFY_EMAIL", idToken = (string)account["idToken"] });
            Harness.VerifyMail(Links);
            Launch(type);
            Do("answer Consenti", "type mailClienteEditorLogin anna@test.it", "type passwordClienteEditorLogin Segreta12", "tap loginClienteButton",
                "type usernameEditorCompletaRegistrazione anna90", "tap avantiButton");
            // Only the Standard type gets a second avanti step after the username. For other types
            // the flow skips it.
            if (type == "Standard") Do("tap avantiButton");
            // The final permission answer returns the home screen, and SignIn returns that output.
            return Do("answer Consenti");
        }

        /// <summary>
        /// Screen is null if Launch never ran. The server is disposed last, after the app that
        /// talks to it.
        /// </summary>
        public void Dispose()
        {
            Screen?.Dispose();
            Server.Dispose();
        }
    }

    [Collection("Screen")]
    public class CustomerAccountJobTests
    {
        /// <summary>
        /// Tomorrow keeps every slot in the future. It is computed once for the whole class.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
        /// <summary>
        /// Gives the timestamp of Tomorrow plus the given hours. For example, At(20.5) is tomorrow
        /// at 20:30.
        /// </summary>
        static long At(double hours) => Tomorrow.AddHours(hours).GetTimestamp();

        [Fact]
        public void RequestABookingInASlot()
        {
            using var app = new CustomerSession();
            // The slot info stores times of day as milliseconds since midnight: 19 × 3600000 =
            // 68400000 is 19:00, and 23 × 3600000 is 23:00. Giorno is taken from Tomorrow so the
            // info matches the day that will be picked.
            app.Server.Put("InfoSlotPrenotazione/loc1/info1", new { IdInfoSlotPrenotazione = "info1", IdLocale = "loc1", TimestampInizio = 19 * 3600000.0, TimestampFine = 23 * 3600000.0, Giorno = (int)Tomorrow.GetGiorno(), PostiTotali = 20 });
            // This is the concrete slot for tomorrow from 19:00 to 23:00. Its id slot1 becomes the
            // last key of the request written below.
            app.Server.Put("SlotPrenotazione/loc1/info1/slot1", new { IdInfoSlotPrenotazione = "info1", IdLocale = "loc1", IdSlotPrenotazione = "slot1", TimestampInizio = At(19), TimestampFine = At(23), PostiTotali = 20 });
            app.SignIn();
            // The booking is for tomorrow's date and the 20:30 time, for 4 seats.
            app.Do("tap Trattoria Da Gino", "tap Prenota", $"tap {Tomorrow:yyyy-MM-dd}", "tap Prenota questa fascia", "pick orarioPicker 20:30", "type postiEntry 4");
            Assert.Contains("Confermi?", app.Do("tap confermaPrenotazioneButton"));
            Assert.Contains("Prenotazione inviata", app.Do("answer Ok"));

            // The request is keyed by venue, then user, then slot.
            var richiesta = app.Server.Get($"RichiestaPrenotazione/loc1/{app.Uid}/slot1");
            Assert.Equal(4, (int)richiesta["Posti"]);
            Assert.Equal("anna90", (string)richiesta["NomeUtente"]);
            // The 20:30 chosen in the picker must be stored as At(20.5).
            Assert.Equal(At(20.5), (long)richiesta["TimestampData"]);
        }

        [Fact]
        public void ReviewAndCancelRequestsAndBookings()
        {
            using var app = new CustomerSession();
            app.SignIn();
            // One object serves as both the request and the reminder. TimestampOrario 72000000 is
            // 20 × 3600000, the same 20:00 that TimestampData gives through At(20).
            var richiesta = new { IdInfoSlotPrenotazione = "info1", IdSlotPrenotazione = "slot1", IdRichiestaPrenotazione = "r1", IdLocale = "loc1", IdUtente = app.Uid, NomeUtente = "anna90", NomeLocale = "Trattoria Da Gino", TimestampOrario = 72000000.0, TimestampData = At(20), Posti = 2 };
            app.Server.Put($"RichiestaPrenotazione/loc1/{app.Uid}/slot1", richiesta);
            app.Server.Put($"ReminderRichiestaPrenotazione/{app.Uid}/r1", richiesta);
            // This booking answer has Stato 0, which the list below is expected to show as
            // "Accettata".
            app.Server.Put($"RispostaPrenotazione/{app.Uid}/p1", new { IdInfoSlotPrenotazione = "info1", IdSlotPrenotazione = "slot2", IdPrenotazione = "p1", IdUtente = app.Uid, IdLocale = "loc1", NomeLocale = "Osteria Blu", TimestampInizio = At(21), TimestampFine = At(23), Posti = 5, Stato = 0 });

            string list = app.Do("tap menu", "tap Prenotazioni");
            Assert.Contains("Trattoria Da Gino", list);
            Assert.Contains("Accettata", list);
            // Cancelling the accepted booking first; each cancellation needs a confirmation and
            // then an acknowledgement.
            app.Do("tap Osteria Blu", "tap annullaPrenotazioneButton", "answer Si", "answer Ok");
            app.Do("tap Trattoria Da Gino", "tap annullaRichiestaPrenotazioneButton", "answer Si", "answer Ok");

            // Cancelling a booking is expected to write its id under AnnullaPrenotazione for the
            // user. Withdrawing the request is expected to remove the user's node under the venue.
            Assert.Equal("p1", (string)app.Server.Get($"AnnullaPrenotazione/{app.Uid}")["IdPrenotazione"]);
            Assert.Equal(JTokenType.Null, app.Server.Get($"RichiestaPrenotazione/loc1/{app.Uid}").Type);
        }

        [Fact]
        public void SeeMyPhotosSaveOneAndOpenAStory()
        {
            using var app = new CustomerSession();
            app.SignIn();
            // This is the download URL of the object uploaded next. The coupon and the story both
            // point to it.
            string image = app.Server.Url + "v0/b/default/o/Storie%2Fs1.png?alt=media";
            // EnsureSuccessStatusCode stops the test if the upload fails, before any node refers
            // to a missing image.
            Harness.Http.PostAsync(app.Server.Url + "v0/b/default/o?name=Storie%2Fs1.png", new ByteArrayContent(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="))).Result.EnsureSuccessStatusCode();
            app.Server.Put($"Coupon2/{app.Uid}/s1", new { IdCliente = app.Uid, IdLocale = "loc1", IdStoria = "s1", NomeLocale = "Trattoria Da Gino", Sconto = "20%", Pasto = 4, Timestamp = DateTime.Now.GetTimestamp(), Immagine = image });
            // Stato 1 with OnProfile true is the state that the venue's story list is expected to
            // show.
            app.Server.Put($"Storie/loc1/{app.Uid}/s1", new { IDLocale = "loc1", IDStoria = "s1", IDUtente = app.Uid, NomeUtente = "", Immagine = image, Sconto = "20%", TipoPasto = 4, Stato = 1, OnProfile = true });

            Assert.Contains("Hai ottenuto 20% per Cena", app.Do("tap menu", "tap Le tue foto"));
            Assert.Contains("Immagine salvata", app.Do("tap saveImageToGalleryLabel"));
            // Saving the image must create exactly one matching file anywhere under the session's
            // device folder.
            Assert.Single(Directory.GetFiles(Environment.GetEnvironmentVariable("DEVICE_DATA"), "VelvaTix-*", SearchOption.AllDirectories));

            // The two back commands return to the home, and the venue's detail page then switches
            // to its stories.
            app.Do("back", "back", "tap Trattoria Da Gino", "tap switchToStorieButton");
            // Tapping the story must show the image from the same URL that was stored.
            Assert.Contains("Image #ScreenImage \"" + image, app.Do("tap s1.png"));
        }

        [Fact]
        public void ProfileTutorialEditPasswordLogoutAndDelete()
        {
            using var app = new CustomerSession();
            app.SignIn();
            Assert.Contains("== ClienteTutorialPage", app.Do("tap menu", "tap Tutorial"));
            // The surname is added through the account editor, and reopening the editor must show
            // "Rossi".
            app.Do("tap avantiButton", "tap Modifica account", "type cognomeEditorCompletaRegistrazione Rossi", "tap Fine");
            Assert.Contains("\"Rossi\"", app.Do("tap Modifica account"));
            app.Do("back");
            Assert.Contains("reimpostare la password", app.Do("tap Modifica password"));
            // Asking for a new password makes the server print a resetPassword link into Links.
            Assert.Contains("mode=resetPassword", app.Links.ToString());

            // Logging out must lead back to the LoginPage.
            Assert.Contains("== LoginPage", app.Do("answer Ok", "tap Esci", "answer Sì"));
            // Logging in again before deleting checks that the account still works after logout.
            app.Do("type mailClienteEditorLogin anna@test.it", "type passwordClienteEditorLogin Segreta12", "tap loginClienteButton", "answer Consenti");
            Assert.Contains("== LoginPage", app.Do("tap menu", "tap Elimina account", "tap confermaEliminaAccountCredentialsButton", "answer Sì"));
            // Deleting the account must remove the customer node. The Auth account must also be
            // gone, so a password sign-in gets an error.
            Assert.Equal(JTokenType.Null, app.Server.Get($"Utenti/Cliente/{app.Uid}").Type);
            Assert.NotNull(app.Server.Auth("signInWithPassword", new { email = "anna@test.it", password = "Segreta12" })["error"]);
        }

        [Fact]
        public void ReportAProblem()
        {
            using var app = new CustomerSession();
            app.SignIn();
            app.Do("tap menu", "tap Segnalazioni", "type testoSegnalazioneEntry La mappa non si apre");
            Assert.Contains("Segnalazione inviata", app.Do("tap completaButton"));
            // The report is stored under a generated key, so the test takes the first child of the
            // user's node.
            var segnalazione = (JProperty)app.Server.Get($"Segnalazioni/{app.Uid}").First;
            Assert.Equal("La mappa non si apre", (string)segnalazione.Value["Testo"]);
        }
    }
}
