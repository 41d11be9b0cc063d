/*
 * Each test drives the venue manager's app against a new server, because xUnit creates a new
 * instance of this class per test. Register replays the chosen registration stages after a fresh
 * Launch and records the manager's uid. Validated then marks the venue as approved and restarts
 * the app. Every launch uses the same "manager" folder, so the Google sign-in survives the
 * restarts. Tests read the server back to check what the app wrote, decrypting personal fields
 * with the user's key.
 */
using System;
using System.IO;
using System.Linq;
using DorteTec.Utils.Extensions;
using Firebase.Server;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace DorteTec.Tests.Jobs
{
    using Screen = Android.Device.Screen;

    /// <summary>The venue manager's jobs (C1-C9): Mario signs in with Google and registers "Trattoria da Mario", Via Roma 10, Genova.</summary>
    [Collection("Screen")]
    public sealed class ManagerJobTests : IDisposable
    {
        /// <summary>
        /// Each array is one registration stage, and Register plays them in the given order. This
        /// stage covers Google sign-in and the registration data, ending on the venue page.
        /// </summary>
        static readonly string[] Anagrafica = { "tap loginGoogleButton", "answer mario@rist.it", "type nomeLocaleEntry Trattoria da Mario",
            "pick areaPicker \"Città Metropolitana di Genova\"", "pick comunePicker Genova", "type indirizzoEntry via roma 10", "type capEntry 16121", "type numeroEntry 010123456", "tap menu" };
        /// <summary>
        /// This stage sets the venue's category, cuisine, price band, district, social links and
        /// main image.
        /// </summary>
        static readonly string[] Locale = { "tap trattoriaCheckbox", "tap pesceCheckbox", "tap fasciaMediaCheckbox", "tap menu", "type quartiereEntry centro storico",
            "type nomeInstagramEntry @damario", "type linkInstagramEntry https://instagram.com/damario", "tap addLocalImageButton", "answer Consenti", "answer locale.jpg", "tap menu" };
        /// <summary>
        /// This stage adds one daily discount for dinner at 20. The extra "answer Ok" that tests
        /// append closes the message that follows it.
        /// </summary>
        static readonly string[] Sconti = { "tap chiudiTutorialButton", "tap creaNuovoButton", "tap cenaCheckbox", "type scontoPercentuale 20", "tap menu", "tap menu" };

        /// <summary>
        /// One server per test, because each test gets its own instance of the class.
        /// </summary>
        readonly FirebaseServer server = FirebaseServer.Start(port: 0, dataFile: null, log: TextWriter.Null);
        readonly string folder = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Restores DEVICE_PHOTOS when the test ends.
        /// </summary>
        readonly IDisposable photos;
        Screen screen;
        /// <summary>
        /// Null until Register runs. Validated uses that to know whether to register first.
        /// </summary>
        string uid;

        public ManagerJobTests()
        {
            // The two JPEGs are what the photo picker offers, and they are picked by name in the
            // commands.
            var pictures = Directory.CreateDirectory(Path.Combine(folder, "photos")).FullName;
            foreach (var name in new[] { "locale.jpg", "sala.jpg" })
                using (var image = new Image<Rgba32>(64, 48, new Rgba32(200, 120, 30))) image.SaveAsJpeg(Path.Combine(pictures, name));
            photos = Harness.Device("DEVICE_PHOTOS", pictures);
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "44.4056,8.9463");
            // A put at the root replaces the whole tree with the city, its capital, the versions
            // and the Google check flag.
            server.Put("", JToken.Parse("""
                {"Localita":{"Italia":{"Genova":{"Nome":"Genova","Nazione":"Italia","Area":"Città Metropolitana di Genova","Latitudine":44.4056,"Longitudine":8.9463}}},
                 "Capoluoghi":{"Città Metropolitana di Genova":{"Localita":"Genova","Area":"Città Metropolitana di Genova"}},
                 "Versione":{"ClienteAndroid":1,"ClienteIos":1,"RistoratoreAndroid":1,"RistoratoreIos":1},"Utenti":{"GoogleNetworkChecker":{"Valore":true}}}
                """));
        }

        /// <summary>
        /// The screen goes first, then the server, then the photo setting is put back.
        /// </summary>
        public void Dispose()
        {
            screen?.Dispose();
            server.Dispose();
            photos.Dispose();
        }

        /// <summary>A new start of the app (a new process: no model left) on the manager's phone.</summary>
        void Launch()
        {
            // The old screen is closed before the new start. CreateDirectory returns the existing
            // "manager" folder, so the saved data carries over to the next launch.
            screen?.Dispose();
            Environment.SetEnvironmentVariable("DEVICE_DATA", Directory.CreateDirectory(Path.Combine(folder, "manager")).FullName);
            screen = new Screen(TextWriter.Null);
            screen.Start("Manager", "Standard", server);
        }

        /// <summary>
        /// Returns only the last command's output. It returns "" when no command is given.
        /// </summary>
        string Do(params string[] commands) => commands.Aggregate("", (shown, command) => screen.Execute(command));

        /// <summary>Mario's first start: Google sign-in and the venue's registration data (C2), venue (C3) and discounts (C4) as far as asked.</summary>
        string Register(params string[][] steps)
        {
            Launch();
            // SelectMany joins the stages into one command list without changing their order.
            string shown = Do(steps.SelectMany(s => s).ToArray());
            // Takes the first child of the managers' node. This assumes the registration just
            // created the only one.
            uid = ((JProperty)server.Get("Utenti/Ristoratore").First).Name;
            return shown;
        }

        string Decrypted(string field) => server.Decrypted("Ristoratore", uid, field);

        /// <summary>The registered venue (registered now if not yet), validated (the Validazione node and the venue's flag, as the administrator's acceptance
        /// writes them), at the manager's next start.</summary>
        string Validated()
        {
            // Performs the full registration only when no uid exists yet. A test that already
            // registered keeps its venue.
            if (uid == null) Register(Anagrafica, Locale, Sconti, new[] { "answer Ok" });
            server.Put($"Validazione/{uid}", new { IdRistoratore = uid, Verified = true, LastPaymentTimestamp = 0 });
            // Both writes are needed: the Validazione node and the venue's own IsValid flag.
            server.Put($"Locali/Italia/Genova/{uid}/IsValid", true);
            Launch();
            // After the restart, choosing the account must route the manager past the approval
            // wait.
            return Do("answer mario@rist.it");
        }

        [Fact]
        public void LoginIsRoutedByTheVenuesValidationState()
        {
            Register(Anagrafica, Locale, Sconti, new[] { "answer Ok" });
            Launch();
            Assert.Contains("in attesa di approvazione", Do("answer mario@rist.it"));
            // This call reuses the uid from the registration above, so it only validates and
            // relaunches.
            Assert.Contains("tabs: Prenotazioni* | Clienti | Locale", Validated());
        }

        [Fact]
        public void RegistrationDataIsSavedForTheManager()
        {
            Assert.Contains("== RistoratoreCreaLocalePage", Register(Anagrafica));
            // The address is typed as "via roma 10" with postcode 16121. It is expected to be
            // stored capitalised and joined as "Via Roma 10 --- 16121".
            Assert.Equal(("Trattoria da Mario", "Via Roma 10 --- 16121", "Genova", "010123456"),
                (Decrypted("NomeLocale"), Decrypted("Indirizzo"), Decrypted("Localita"), Decrypted("Telefono")));
        }

        [Fact]
        public void CreatingTheVenueUploadsItsImageAndAsksForValidation()
        {
            Assert.Contains("== RistoratoreCreaPastoPage", Register(Anagrafica, Locale));
            // The main image's URL must serve the uploaded JPEG, whose first byte is 0xFF.
            Assert.Equal(0xFF, Harness.Http.GetByteArrayAsync((string)server.Get($"Immagini/{uid}/Nome")).Result[0]);
            Assert.Equal("https://instagram.com/damario", (string)server.Get($"InstagramLocale/{uid}/Nome"));
            // Creating the venue must queue it for validation under the manager's uid.
            Assert.Equal(uid, (string)server.Get($"ToValidate/{uid}/Nome"));
        }

        [Fact]
        public void DiscountDealsFollowTheRulesAndAreSaved()
        {
            Register(Anagrafica, Locale);
            // The first deal covers only Saturday and Sunday lunch at 15 with an alternative
            // discount. Saving is expected to show the "almeno 6 sconti" message.
            Assert.Contains("almeno 6 sconti", Do("tap chiudiTutorialButton", "tap creaNuovoButton", "tap sabatoCheckbox", "tap domenicaCheckbox", "tap pranzoCheckbox",
                "type scontoPercentuale 15", "pick scontoAlternativo Antipasto", "tap menu", "tap menu"));
            Assert.Contains("Locale creato", Do("answer Ok", "tap creaNuovoButton", "tap domenicaCheckbox", "tap cenaCheckbox", "type scontoPercentuale 20", "tap menu", "tap menu"));
            var locale = server.Get($"Locali/Italia/Genova/{uid}");
            // Both deals are expected to be stored. The district typed as "centro storico" must be
            // saved as "Centro Storico", and the venue must stay invalid until validation.
            Assert.Equal(("Trattoria da Mario", false, "Centro Storico", 2), ((string)locale["NomeAttività"], (bool)locale["IsValid"], (string)locale["Quartiere"], locale["Pasti"].Count()));
            // The second deal, at index 1, holds the dinner discount of 20.
            Assert.Equal(20, (double)locale["Pasti"][1]["ScontoPercentuale"]);
        }

        [Fact]
        public void ManagementEditsTheVenue()
        {
            Validated();
            Assert.Contains("Gestisci foto del locale", Do("tap Locale", "tap menu"));
            // The current image URL is kept so the test can check that choosing a new picture
            // replaces it.
            string immagine = (string)server.Get($"Immagini/{uid}/Nome");
            Do("tap \"Modifica locale\"", "tap menu", "type quartiereEntry Porto", "tap addLocalImageButton", "answer sala.jpg", "tap menu");
            Assert.Equal("Porto", (string)server.Get($"Locali/Italia/Genova/{uid}/Quartiere"));
            Assert.NotEqual(immagine, (string)server.Get($"Immagini/{uid}/Nome"));
        }

        [Fact]
        public void SecondaryPhotosAreAddedAndRemoved()
        {
            Validated();
            Do("tap Locale", "tap menu", "tap \"Gestisci foto\"", "tap aggiungiImmagineButton", "answer sala.jpg", "tap aggiungiImmagineButton", "answer locale.jpg");
            // Two added photos give two children under the venue's secondary images.
            Assert.Equal(2, server.Get($"ImmaginiSecondarie/{uid}").Count());
            // The "#2" suffix targets the second remove button. One photo must be left.
            Do("tap rimuoviImmagineButton#2");
            Assert.Single(server.Get($"ImmaginiSecondarie/{uid}"));
        }

        [Fact]
        public void CustomersStoriesAreAcceptedOntoTheProfile()
        {
            Validated();
            long now = DateTime.UtcNow.GetTimestamp();
            // A customer's story is written as if uploaded from the app. NomeUtente is encrypted
            // with the customer's id as key, and the manager's list must show it decrypted.
            server.Put($"StoriaLoader/anna/{now}", new { IDUtente = "anna", IDLocale = uid, IDStoria = now.ToString(), NazioneLocale = "Italia", LocalitaLocale = "Genova",
                NomeLocale = "Trattoria da Mario", IdPasto = "1", ScontoPercentuale = 20, ScontoAsString = "20%", NomeUtente = "anna90".Encrypt("anna"), TipoPasto = 4,
                Timestamp = now, Immagine = server.Get($"Immagini/{uid}/Nome"), Giorno = 1 });
            // Writing the story is expected to produce a coupon for the customer with the same
            // "20%" discount.
            Assert.Equal("20%", (string)server.Get($"Coupon2/anna/{now}/Sconto"));

            Assert.Contains("#nomeUtenteLabel \"anna90\"", Do("tap Clienti", "tap aggiornaButton", "tap anna90"));
            // Accepting the story must put it on the profile, so reopening it offers removal
            // instead.
            Assert.Contains("Rimuovi dal profilo", Do("tap accettaButton", "tap anna90"));
            var storia = server.Get($"Storie/{uid}/anna/{now}");
            // An accepted story is expected to have Stato 1 and OnProfile true.
            Assert.Equal((1, true), ((int)storia["Stato"], (bool)storia["OnProfile"]));
        }

        [Fact]
        public void BookingSlotsRequestsAndAnswers()
        {
            Validated();
            Do("tap toCreaSlotPrenotazioneButton", "pick giornoPicker Venerdì", "pick orarioInizioPicker 19:00", "pick orarioFinePicker 23:00", "type postiSlotEntry 20",
                "tap creaSlotPrenotazioneButton", "answer Ok");
            var info = (JProperty)server.Get($"InfoSlotPrenotazione/{uid}").First;
            var slot = server.Get($"SlotPrenotazione/{uid}/{info.Name}").First.First;
            // Finds the next Friday at 19:00, or today if it is Friday. On a Wednesday (3), (5 - 3
            // + 7) % 7 = 2 days ahead; on a Friday the result is 0, which gives today.
            var friday = DateTime.Today.AddDays(((int)DayOfWeek.Friday - (int)DateTime.Today.DayOfWeek + 7) % 7).AddHours(19);
            // If this Friday's slot has already ended (19:00 plus 4 hours), the slot is expected
            // one week later.
            Assert.Equal((friday.AddHours(4) < DateTime.Now ? friday.AddDays(7) : friday).GetTimestamp(), (long)slot["TimestampInizio"]);

            // Adding 5400000 ms (1.5 hours) to the 19:00 start gives 20:30. That matches
            // TimestampOrario 73800000, which is 20.5 × 3600000.
            long at = (long)slot["TimestampInizio"] + 5400000;
            server.Put($"RichiestaPrenotazione/{uid}/anna/{slot["IdSlotPrenotazione"]}", new { IdInfoSlotPrenotazione = info.Name, IdSlotPrenotazione = slot["IdSlotPrenotazione"],
                IdRichiestaPrenotazione = "r1", IdLocale = uid, IdUtente = "anna", NomeUtente = "anna90", NomeLocale = "Trattoria da Mario", Telefono = "-",
                TimestampOrario = 73800000.0, TimestampData = at, Posti = 4 });
            // Writing the request is expected to create a reminder that copies the seat count.
            Assert.Equal(4, (int)server.Get("ReminderRichiestaPrenotazione/anna/r1/Posti"));
            Do("tap aggiornaButton", "tap anna90", "tap accettaRichiestaPrenotazioneButton", "answer Si", "answer Ok");
            var risposta = (JProperty)server.Get("RispostaPrenotazione/anna").First;
            // Accepting the request must write an answer with Stato 0, starting at the requested
            // time.
            Assert.Equal((0, at), ((int)risposta.Value["Stato"], (long)risposta.Value["TimestampInizio"]));
            // The accepted seats are booked on the slot under the answer's id.
            Assert.Equal(4, (int)server.Get($"SlotPrenotazione/{uid}/{info.Name}/{slot["IdSlotPrenotazione"]}/PostiOccupati/{risposta.Name}"));
            // The customer's reminder must be removed once the request is answered.
            Assert.Equal(JTokenType.Null, server.Get("ReminderRichiestaPrenotazione/anna").Type);

            Do("tap anna90", "tap annullaPrenotazioneButton", "answer Si", "answer Ok");
            // Cancelling the booking sets the answer's Stato to 3. It also frees the slot by
            // removing its PostiOccupati node.
            Assert.Equal(3, (int)server.Get($"RispostaPrenotazione/anna/{risposta.Name}/Stato"));
            Assert.Equal(JTokenType.Null, server.Get($"SlotPrenotazione/{uid}/{info.Name}/{slot["IdSlotPrenotazione"]}/PostiOccupati").Type);
        }

        [Fact]
        public void ProfileLogsOutAndDeletesTheAccount()
        {
            Validated();
            // Logging out must return the manager to the login page.
            Assert.Contains("== LoginPage", Do("tap menu", "tap Esci", "answer Sì"));

            Do("tap loginGoogleButton", "answer mario@rist.it", "tap menu", "tap \"Elimina account\"");
            Assert.Contains("== LoginPage", Do("tap confermaEliminaAccountCredentialsButton", "answer Sì"));
            // Deleting the account must queue the venue for removal with its stories and remove
            // the venue node.
            Assert.True((bool)server.Get($"ToDeleteLocaleByUser/{uid}/DeleteStories"));
            Assert.Equal(JTokenType.Null, server.Get($"Locali/Italia/Genova/{uid}").Type);
            Do("tap loginGoogleButton", "answer mario@rist.it");
            // A new Google sign-in after deletion must create a manager with a different uid.
            Assert.NotEqual(uid, ((JProperty)server.Get("Utenti/Ristoratore").First).Name);
        }
    }
}
