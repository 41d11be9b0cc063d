using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Server;
using Firebase.Storage;
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorteTec.Tests.FirebaseStandIn
{
    public class FirebaseStandInTests
    {
        static readonly HttpClient Http = new HttpClient();

        static async Task<JToken> Send(HttpMethod method, string url, string json = null)
        {
            var response = await Http.SendAsync(new HttpRequestMessage(method, url) { Content = json == null ? null : new StringContent(json) });
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task DatabaseClientsWriteReadDeleteAndQuery()
        {
            using var server = FirebaseServer.Start();
            var venue = new FirebaseDB(server.Url).Node("Locali").Node("Italia").Node("Reggio Emilia").Node("a1");
            Assert.True(venue.Put("{\"Nome\":\"Osteria\",\"Giorni\":[\"Lun\",\"Mar\"]}").Success);
            Assert.Equal("Mar", (string)JObject.Parse(venue.Get().JSONContent)["Giorni"][1]);
            Assert.True(venue.Delete().Success);
            Assert.Equal("null", new FirebaseDB(server.Url).Node("Locali").Get().JSONContent);

            new FirebaseDB(server.Url).Node("Cucine").Node("Milano").Put("{\"a\":\"Pizza\",\"b\":\"Sushi\",\"c\":\"Pizza\",\"d\":{\"x\":1}}");
            var client = new FirebaseClient(server.Url);
            var pizza = await client.Child("Cucine").Child("Milano").OrderByValue().EqualTo("Pizza").OnceAsync<JToken>();
            Assert.Equal(new[] { "Pizza", "Pizza" }, pizza.Select(o => (string)o.Object));
            Assert.Empty(await client.Child("Cucine").Child("Roma").OrderByValue().EqualTo("Pizza").OnceAsync<JToken>());
        }

        [Fact]
        public async Task PushIdsSortInOrderAndQueriesFilterAndLimit()
        {
            using var server = FirebaseServer.Start();
            var ids = new string[5];
            for (int i = 0; i < 5; i++) ids[i] = (string)(await Send(HttpMethod.Post, server.Url + "Log.json", "{\"n\":" + (i % 3) + "}"))["name"];
            Assert.Equal(ids.OrderBy(id => id, System.StringComparer.Ordinal), ids);

            var last = (JObject)await Send(HttpMethod.Get, server.Url + "Log.json?orderBy=\"$key\"&limitToLast=2");
            Assert.Equal(ids.Skip(3), last.Properties().Select(p => p.Name));
            var ones = (JObject)await Send(HttpMethod.Get, server.Url + "Log.json?orderBy=\"n\"&equalTo=1");
            Assert.Equal(new[] { ids[1], ids[4] }, ones.Properties().Select(p => p.Name));
            var fromOne = (JObject)await Send(HttpMethod.Get, server.Url + "Log.json?orderBy=\"n\"&startAt=1&limitToFirst=3");
            Assert.Equal(new[] { ids[1], ids[4], ids[2] }, fromOne.Properties().Select(p => p.Name));
            Assert.NotNull((await Send(HttpMethod.Get, server.Url + "Log.json?limitToFirst=1"))["error"]);
        }

        [Fact]
        public async Task StorageRoundTrip()
        {
            using var server = FirebaseServer.Start();
            var file = new FirebaseStorage(server.Url).Child("Storie").Child("u1").Child("foto.jpg");
            string url = await file.PutAsync(new MemoryStream(new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, await Http.GetByteArrayAsync(url));
            await file.DeleteAsync();
            Assert.Equal(HttpStatusCode.NotFound, (await Http.GetAsync(url)).StatusCode);
        }

        [Fact]
        public async Task SignUpThenVerifyTheEmailThroughTheLink()
        {
            var console = new StringWriter();
            using var server = FirebaseServer.Start(log: console);
            string accounts = server.Url + "identitytoolkit.googleapis.com/v1/accounts:";
            const string credentials = "{\"email\":\"Anna@Example.com\",\"password\":\"Segreta1\"}";
            var created = await Send(HttpMethod.Post, accounts + "signUp", credentials);
            Assert.Equal("EMAIL_EXISTS", (string)(await Send(HttpMethod.Post, accounts + "signUp", credentials))["error"]["message"]);
            Assert.False((bool)(await Send(HttpMethod.Post, accounts + "signInWithPassword", credentials))["emailVerified"]);

            await Send(HttpMethod.Post, accounts + "sendOobCode", "{\"requestType\":\"VERIFY_EMAIL\",\"idToken\":\"" + created["idToken"] + "\"}");
            string link = Regex.Match(console.ToString(), @"anna@example\.com, follow this link: (\S+)").Groups[1].Value;
            Assert.Equal(HttpStatusCode.OK, (await Http.GetAsync(link)).StatusCode);
            var signedIn = await Send(HttpMethod.Post, accounts + "signInWithPassword", credentials);
            Assert.True((bool)signedIn["emailVerified"]);
            Assert.Equal(created["localId"], signedIn["localId"]);
        }
    }
}
