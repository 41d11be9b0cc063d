using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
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
        static readonly string[] Login = { "answer Consenti", "type mailEntry admin@dortetec.it", "type passwordEntry Admin123", "tap loginButton" };
        static readonly string[] Find = { "tap trovaLocaliButton", "pick cittaEntry Genova", "type \"Nome del locale\" mario", "tap \"Trattoria Mario\"" };

        readonly StringWriter links = new StringWriter();
        readonly FirebaseServer server;
        readonly string device = Directory.CreateTempSubdirectory().FullName;
        readonly Screen screen = new Screen(TextWriter.Null);
        readonly IDisposable places;

        public AdminJobTests()
        {
            server = FirebaseServer.Start(port: 0, dataFile: null, log: links);
            File.WriteAllText(Path.Combine(device, "places.txt"), "Chiavari;44.3168;9.3220\nGenova;44.4056;8.9463\n");
            Environment.SetEnvironmentVariable("DEVICE_DATA", device);
            places = Harness.Device("DEVICE_PLACES", Path.Combine(device, "places.txt"));
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "44.4056,8.9463");
            server.Put("Localita/Italia/Genova", new { Nome = "Genova", Nazione = "Italia", Area = "Genova", Latitudine = 44.4056, Longitudine = 8.9463 });
            var admin = server.Auth("signUp", new { email = "admin@dortetec.it", password = "Admin123" });
            server.Put($"Utenti/Amministratore/{admin["localId"]}", new { Nome = (string)admin["localId"] });
            Venue("mario", "Trattoria Mario");
            Venue("luigi", "Bar Luigi");
        }

        public void Dispose()
        {
            screen.Dispose();
            server.Dispose();
            places.Dispose();
        }

        /// <summary>A manager's registered venue waiting for validation, in the shapes C2-C4 write (Ristoratore fields encrypted by the manager's key).</summary>
        void Venue(string id, string nome)
        {
            string k = "K" + id;
            server.Put($"Utenti/Porco/{id}", new { Nome = k });
            server.Put($"Utenti/Ristoratore/{id}", new { Id = id, Email = Crypto.Encrypt(id + "@test.it", k), Localita = Crypto.Encrypt("Genova", k), Area = Crypto.Encrypt("Genova", k),
                Nazione = Crypto.Encrypt("Italia", k), Indirizzo = Crypto.Encrypt("Via Roma 10 --- 16121", k), PartitaIVA = Crypto.Encrypt("-", k),
                NomeLocale = Crypto.Encrypt(nome, k), Telefono = Crypto.Encrypt("010123456", k) });
            server.Put($"Locali/Italia/Genova/{id}", new { IdLocale = id, IdRistoratore = id, NomeAttività = nome, Via = "Via Roma 10 --- 16121", Localita = "Genova", Area = "Genova",
                Quartiere = "Centro", Nazione = "Italia", IsValid = false, Pasti = new[] { new { Id = "1", TipoPasto = 2, Giorni = new[] { 1, 2, 3, 4, 5, 6, 7 }, ScontoPercentuale = 20.0 } },
                Categorie = new[] { 1 }, TipiCucina = new[] { 5 }, Menu = new[] { "-" }, FasciaPrezzo = 2, Telefono = "010123456" });
            server.Put($"ToValidate/{id}", new { Nome = id });
        }

        /// <summary>The administrator, whose mail is verified, logs in and does the commands.</summary>
        string Admin(params string[] commands)
        {
            var login = server.Auth("signInWithPassword", new { email = "admin@dortetec.it", password = "Admin123" });
            server.Auth("sendOobCode", new { requestType = "VERIFY_EMAIL", idToken = (string)login["idToken"] });
            Harness.VerifyMail(links);
            screen.Start("Admin", "Standard", server);
            return Login.Concat(commands).Aggregate("", (shown, command) => screen.Execute(command));
        }

        [Fact]
        public void AdministratorLogsInAfterVerifyingTheMail()
        {
            screen.Start("Admin", "Standard", server);
            string shown = string.Concat(Login.Select(screen.Execute));
            Assert.Contains("devi verificarlo", shown);
            screen.Execute("answer Ok");
            Harness.VerifyMail(links);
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
            Assert.Equal((true, true, 44.4056), ((bool)server.Get("Validazione/mario/Verified"), (bool)server.Get("Locali/Italia/Genova/mario/IsValid"), (double)server.Get("Locali/Italia/Genova/mario/Latitudine")));
            Assert.Equal(JTokenType.Null, server.Get("ToValidate/mario").Type);
            Assert.Equal((false, true), ((bool)server.Get("Validazione/luigi/Verified"), (bool)server.Get("ToDeleteLocaleByAdmin/luigi/IsRefused")));
        }

        [Fact]
        public void AVenueFoundByCityIsManaged()
        {
            string shown = Admin(Find.Concat(new[] { "tap idLocaleLabel", "tap inEvidenzaButton", "tap attivaDisattivaLocaleButton", "tap aggiungiStoriaDoppiaButton",
                "tap gestisciPrenotazioniLocaleButton", "back", "tap toModificaRistoratoreButton", "type nomeLocaleEntry Trattoria da Mario", "tap menu" }).ToArray());
            Assert.Contains("#statoLocaleLabel \"Attivo False\"", shown);
            Assert.Equal("mario", Plugin.Clipboard.CrossClipboard.Current.GetText());
            Assert.Equal("mario", (string)server.Get("InEvidenza/Italia/Genova/mario/Nome"));
            Assert.Equal("mario", (string)server.Get("Disattivi/mario/Nome"));
            Assert.Equal("mario", (string)server.Get("Analytics/StorieSingole/mario/0/IDLocale"));
            Assert.Equal(("Trattoria da Mario", false), ((string)server.Get("Locali/Italia/Genova/mario/NomeAttività"), (bool)server.Get("Locali/Italia/Genova/mario/IsValid")));

            Assert.Contains("== RistoratoreClientiPage", screen.Execute("tap gestisciStorieLocaleButton"));
            screen.Execute("back");
            screen.Execute("tap eliminaLocaleButton");
            screen.Execute("answer Si");
            Assert.True((bool)server.Get("ToDeleteLocaleByAdmin/mario/DeleteStories"));
        }

        [Fact]
        public void ReferenceDataIsKept()
        {
            Admin("tap toAggiungiLocalitaButton", "type nuovaLocalitaEntry Chiavari", "tap aggiungiLocalitaButton", "answer Conferma",
                "tap toAggiungiLocalitaButton", "tap Chiavari", "answer \"RENDI CAPOLUOGO\"", "answer \"Rendi capoluogo\"",
                "back", "tap toPesiButton", "type nomeScontoEntry Percentuale", "type pesoScontoEntry 5", "tap addPesoButton",
                "type nomeScontoEntry Omaggio", "type pesoScontoEntry 3", "tap addPesoButton", "tap Percentuale", "answer Conferma");
            Assert.Equal(44.3168, (double)server.Get("Localita/Italia/Chiavari/Latitudine"));
            Assert.Equal("Chiavari", (string)server.Get("Capoluoghi/Chiavari/Localita"));
            Assert.Equal("[{\"Valore\":3,\"Nome\":\"Omaggio\"}]", server.Get("Pesi").ToString(Formatting.None));
        }

        [Fact]
        public void ReportsAreRead()
        {
            server.Put("Utenti/Porco/anna", new { Nome = "Kanna" });
            server.Put("Utenti/Cliente/anna", new { Id = "anna", Email = Crypto.Encrypt("anna@test.it", "Kanna"), NomeUtente = Crypto.Encrypt("anna90", "Kanna") });
            server.Put("Segnalazioni/anna/219000000000", new { Id = "anna", Nome = Crypto.Encrypt("anna90", "anna"), IsRistoratore = false, Testo = "La mappa non si apre" });
            server.Put("Segnalazioni/luca/219000000001", new { Id = "luca", Nome = Crypto.Encrypt("luca88", "luca"), IsRistoratore = false, Testo = "Account eliminato" });
            Assert.Contains("- Label \"anna90\"", Admin("tap toSegnalazioniButton"));
            Assert.Contains("!! Alert \"Mail utente\" \"anna@test.it\"", screen.Execute("tap \"La mappa\""));
            screen.Execute("answer Ok");
            Assert.Contains("!! Alert \"Mail utente\" [Ok]", screen.Execute("tap luca88"));
        }

        [Fact]
        public void AnalyticsPopularVenuesAndExcelExport()
        {
            long now = DateTime.UtcNow.GetTimestamp();
            server.Put("Analytics/AccessiCliente/anna", new { Id = "anna", Count = 4, DataNascita = "01/02/1990", Sesso = "Femmina", LastAccessTimestamp = now });
            server.Put("Analytics/VisualizzazioniLocale/mario/anna", new { IdLocale = "mario", IdUtente = "anna", Count = 3 });
            server.Put("Analytics/Storie/Italia/Genova/g/mario/s1", new { IDStoria = "s1", IDLocale = "mario", IDUtente = "anna", TipoPasto = 2, Giorno = 1,
                Timestamp = DateTime.UtcNow.AddDays(-2).GetTimestamp(), ScontoPercentuale = 20.0 });
            string shown = Admin("tap analyticsButton", "tap aggiornaPopolariButton");
            Assert.Contains("#accessiClientiQuattroVolte \"4 volte 1\"", shown);
            Assert.Contains("#visualizzazioniTotali \"Totale 3\"", shown);
            Assert.Equal(1, (int)server.Get("Popolari/Italia/Genova/mario"));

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
