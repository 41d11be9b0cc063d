using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DorteTec.Droid;
using DorteTec.Models;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using Firebase.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorteTec.Tests.Jobs
{
    using Screen = Android.Device.Screen;

    /// <summary>The administrator's jobs (D1-D6) on venues registered by managers in Genova, as the manager's jobs leave them.</summary>
    [Collection("Screen")]
    public sealed class AdminJobTests : IDisposable
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly string[] Login = { "answer Consenti", "type mailEntry admin@dortetec.it", "type passwordEntry Admin123", "tap loginButton" };
        static readonly string[] Find = { "tap trovaLocaliButton", "pick cittaEntry Genova", "type \"Nome del locale\" mario", "tap \"Trattoria Mario\"" };

        readonly StringWriter links = new StringWriter();
        readonly FirebaseServer server;
        readonly string device = Directory.CreateTempSubdirectory().FullName;
        readonly Screen screen = new Screen(TextWriter.Null);

        public AdminJobTests()
        {
            server = FirebaseServer.Start(port: 0, dataFile: null, log: links);
            File.WriteAllText(Path.Combine(device, "places.txt"), "Chiavari;44.3168;9.3220\nGenova;44.4056;8.9463\n");
            Environment.SetEnvironmentVariable("DEVICE_DATA", device);
            Environment.SetEnvironmentVariable("DEVICE_PLACES", Path.Combine(device, "places.txt"));
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "44.4056,8.9463");
            Put("Localita/Italia/Genova", new { Nome = "Genova", Nazione = "Italia", Area = "Genova", Latitudine = 44.4056, Longitudine = 8.9463 });
            var admin = Post("identitytoolkit.googleapis.com/v1/accounts:signUp", new { email = "admin@dortetec.it", password = "Admin123" });
            Put($"Utenti/Amministratore/{admin["localId"]}", new { Nome = (string)admin["localId"] });
            Venue("mario", "Trattoria Mario");
            Venue("luigi", "Bar Luigi");
        }

        public void Dispose()
        {
            screen.Dispose();
            server.Dispose();
        }

        JToken Get(string path) => JToken.Parse(Http.GetStringAsync(server.Url + path + ".json").Result);

        void Put(string path, object value) => Http.PutAsync(server.Url + path + ".json", new StringContent(JsonConvert.SerializeObject(value))).Result.EnsureSuccessStatusCode();

        JObject Post(string path, object value) => JObject.Parse(Http.PostAsync(server.Url + path, new StringContent(JsonConvert.SerializeObject(value))).Result.Content.ReadAsStringAsync().Result);

        /// <summary>A manager's registered venue waiting for validation, in the shapes C2-C4 write (Ristoratore fields encrypted by the manager's key).</summary>
        void Venue(string id, string nome)
        {
            string k = "K" + id;
            Put($"Utenti/Porco/{id}", new { Nome = k });
            Put($"Utenti/Ristoratore/{id}", new { Id = id, Email = Crypto.Encrypt(id + "@test.it", k), Localita = Crypto.Encrypt("Genova", k), Area = Crypto.Encrypt("Genova", k),
                Nazione = Crypto.Encrypt("Italia", k), Indirizzo = Crypto.Encrypt("Via Roma 10 --- 16121", k), PartitaIVA = Crypto.Encrypt("-", k),
                NomeLocale = Crypto.Encrypt(nome, k), Telefono = Crypto.Encrypt("010123456", k) });
            Put($"Locali/Italia/Genova/{id}", new { IdLocale = id, IdRistoratore = id, NomeAttività = nome, Via = "Via Roma 10 --- 16121", Localita = "Genova", Area = "Genova",
                Quartiere = "Centro", Nazione = "Italia", IsValid = false, Pasti = new[] { new { Id = "1", TipoPasto = 2, Giorni = new[] { 1, 2, 3, 4, 5, 6, 7 }, ScontoPercentuale = 20.0 } },
                Categorie = new[] { 1 }, TipiCucina = new[] { 5 }, Menu = new[] { "-" }, FasciaPrezzo = 2, Telefono = "010123456" });
            Put($"ToValidate/{id}", new { Nome = id });
        }

        /// <summary>A new start of the app (no model left from an earlier one) in the administrator's flavour.</summary>
        string Start()
        {
            typeof(DorteTecModel).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return screen.Launch(new MainActivity(), Screen.LaunchIntent("Admin", "Standard", server.Url));
        }

        /// <summary>The administrator, whose mail is verified, logs in and does the commands.</summary>
        string Admin(params string[] commands)
        {
            var login = Post("identitytoolkit.googleapis.com/v1/accounts:signInWithPassword", new { email = "admin@dortetec.it", password = "Admin123" });
            Post("identitytoolkit.googleapis.com/v1/accounts:sendOobCode", new { requestType = "VERIFY_EMAIL", idToken = (string)login["idToken"] });
            Http.GetStringAsync(Regex.Match(links.ToString(), @"http\S*verifyEmail\S*").Value).Wait();
            Start();
            return Login.Concat(commands).Aggregate("", (shown, command) => screen.Execute(command));
        }

        [Fact]
        public void AdministratorLogsInAfterVerifyingTheMail()
        {
            Start();
            string shown = string.Concat(Login.Select(screen.Execute));
            Assert.Contains("devi verificarlo", shown);
            screen.Execute("answer Ok");
            Http.GetStringAsync(Regex.Match(links.ToString(), @"http\S*verifyEmail\S*").Value).Wait();
            shown = screen.Execute("tap loginButton");
            Assert.Contains("== AmministratorePage", shown);
            Assert.Contains("- Label \"Bar Luigi\"", shown);
        }

        [Fact]
        public void NewVenuesAreAcceptedOrRefused()
        {
            string shown = Admin("tap \"Trattoria Mario\"", "tap accettaButton", "answer Si", "tap \"Bar Luigi\"", "tap rifiutaButton", "answer Si");
            Assert.Contains("Label \"Locali da verificare\"", shown);
            Assert.DoesNotContain("Trattoria Mario", shown);
            Assert.Equal((true, true, 44.4056), ((bool)Get("Validazione/mario/Verified"), (bool)Get("Locali/Italia/Genova/mario/IsValid"), (double)Get("Locali/Italia/Genova/mario/Latitudine")));
            Assert.Equal(JTokenType.Null, Get("ToValidate/mario").Type);
            Assert.Equal((false, true), ((bool)Get("Validazione/luigi/Verified"), (bool)Get("ToDeleteLocaleByAdmin/luigi/IsRefused")));
        }

        [Fact]
        public void AVenueFoundByCityIsManaged()
        {
            string shown = Admin(Find.Concat(new[] { "tap idLocaleLabel", "tap inEvidenzaButton", "tap attivaDisattivaLocaleButton", "tap aggiungiStoriaDoppiaButton",
                "tap gestisciPrenotazioniLocaleButton", "back", "tap toModificaRistoratoreButton", "type nomeLocaleEntry Trattoria da Mario", "tap menu" }).ToArray());
            Assert.Contains("#statoLocaleLabel \"Attivo False\"", shown);
            Assert.Equal("mario", Plugin.Clipboard.CrossClipboard.Current.GetText());
            Assert.Equal("mario", (string)Get("InEvidenza/Italia/Genova/mario/Nome"));
            Assert.Equal("mario", (string)Get("Disattivi/mario/Nome"));
            Assert.Equal("mario", (string)Get("Analytics/StorieSingole/mario/0/IDLocale"));
            Assert.Equal(("Trattoria da Mario", false), ((string)Get("Locali/Italia/Genova/mario/NomeAttività"), (bool)Get("Locali/Italia/Genova/mario/IsValid")));

            Assert.Contains("== RistoratoreClientiPage", screen.Execute("tap gestisciStorieLocaleButton"));
            screen.Execute("back");
            screen.Execute("tap eliminaLocaleButton");
            screen.Execute("answer Si");
            Assert.True((bool)Get("ToDeleteLocaleByAdmin/mario/DeleteStories"));
        }

        [Fact]
        public void ReferenceDataIsKept()
        {
            Admin("tap toAggiungiLocalitaButton", "type nuovaLocalitaEntry Chiavari", "tap aggiungiLocalitaButton", "answer Conferma",
                "tap toAggiungiLocalitaButton", "tap Chiavari", "answer \"RENDI CAPOLUOGO\"", "answer \"Rendi capoluogo\"",
                "back", "tap toPesiButton", "type nomeScontoEntry Percentuale", "type pesoScontoEntry 5", "tap addPesoButton",
                "type nomeScontoEntry Omaggio", "type pesoScontoEntry 3", "tap addPesoButton", "tap Percentuale", "answer Conferma");
            Assert.Equal(44.3168, (double)Get("Localita/Italia/Chiavari/Latitudine"));
            Assert.Equal("Chiavari", (string)Get("Capoluoghi/Chiavari/Localita"));
            Assert.Equal("[{\"Valore\":3,\"Nome\":\"Omaggio\"}]", Get("Pesi").ToString(Formatting.None));
        }

        [Fact]
        public void ReportsAreRead()
        {
            Put("Utenti/Porco/anna", new { Nome = "Kanna" });
            Put("Utenti/Cliente/anna", new { Id = "anna", Email = Crypto.Encrypt("anna@test.it", "Kanna"), NomeUtente = Crypto.Encrypt("anna90", "Kanna") });
            Put("Segnalazioni/anna/219000000000", new { Id = "anna", Nome = Crypto.Encrypt("anna90", "anna"), IsRistoratore = false, Testo = "La mappa non si apre" });
            Assert.Contains("- Label \"anna90\"", Admin("tap toSegnalazioniButton"));
            Assert.Contains("!! Alert \"Mail utente\" \"anna@test.it\"", screen.Execute("tap \"La mappa\""));
        }

        [Fact]
        public void AnalyticsPopularVenuesAndExcelExport()
        {
            long now = DateTime.UtcNow.GetTimestamp();
            Put("Analytics/AccessiCliente/anna", new { Id = "anna", Count = 4, DataNascita = "01/02/1990", Sesso = "Femmina", LastAccessTimestamp = now });
            Put("Analytics/VisualizzazioniLocale/mario/anna", new { IdLocale = "mario", IdUtente = "anna", Count = 3 });
            Put("Analytics/Storie/Italia/Genova/g/mario/s1", new { IDStoria = "s1", IDLocale = "mario", IDUtente = "anna", TipoPasto = 2, Giorno = 1,
                Timestamp = DateTime.UtcNow.AddDays(-2).GetTimestamp(), ScontoPercentuale = 20.0 });
            string shown = Admin("tap analyticsButton", "tap aggiornaPopolariButton");
            Assert.Contains("#accessiClientiQuattroVolte \"4 volte 1\"", shown);
            Assert.Contains("#visualizzazioniTotali \"Totale 3\"", shown);
            Assert.Equal(1, (int)Get("Popolari/Italia/Genova/mario"));

            string file = Regex.Match(screen.Execute("tap toExcelButton"), @">> File (\S+\.xlsx)").Groups[1].Value;
            using (var excel = SpreadsheetDocument.Open(file, false))
            {
                var sheet = excel.WorkbookPart.Workbook.Descendants<Sheet>().Single();
                Assert.Equal("Utilizzi", sheet.Name.Value);
                var rows = ((WorksheetPart)excel.WorkbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Row>().ToList();
                Assert.Equal(new[] { "mario", "Trattoria Mario", "1" }, rows[1].Elements<Cell>().Take(3).Select(c => c.CellValue.Text));
            }
            File.Delete(file);
        }
    }
}
