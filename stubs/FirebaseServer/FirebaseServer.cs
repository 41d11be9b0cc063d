// Stand-in for Firebase's servers (Realtime Database REST, Cloud Storage for Firebase, Authentication), served on loopback like Firebase's emulators.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Server
{
    /// <summary>An HTTP server on loopback keeping one JSON tree, the stored objects and the accounts; saved to the data file after each write.</summary>
    public sealed partial class FirebaseServer : IDisposable
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, Formatting = Formatting.Indented };
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly string dataFile;
        readonly TextWriter log;
        readonly State state;

        /// <summary>The server's base URL, e.g. http://127.0.0.1:9000/ (the Database, Storage and Auth endpoints all hang under it).</summary>
        public string Url { get; }

        class State
        {
            public JToken Database;
            public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
            public Dictionary<string, OobCode> OobCodes = new Dictionary<string, OobCode>();
            public Dictionary<string, StoredObject> Objects = new Dictionary<string, StoredObject>();
        }

        FirebaseServer(int port, string dataFile, TextWriter log)
        {
            this.dataFile = dataFile;
            this.log = log;
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Prefixes.Add($"http://localhost:{port}/");
            state = dataFile != null && File.Exists(dataFile) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(dataFile), Settings) : new State();
            WatchLoadedState();
        }

        /// <summary>Starts serving on that port (0: a free one), loading and saving the data file (null: kept in memory only); links are printed to log (default: the console).</summary>
        public static FirebaseServer Start(int port = 0, string dataFile = null, TextWriter log = null)
        {
            for (int attempt = 0; ; attempt++)
            {
                var server = new FirebaseServer(port != 0 ? port : FreePort(), dataFile, log ?? Console.Out);
                try
                {
                    server.listener.Start();
                    _ = server.Listen();
                    return server;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { }
            }
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            int port = 9000;
            string data = "firebase-data.json";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            FirebaseServer server;
            try { server = Start(port, data); }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine($"Cannot listen on port {port}: {e.Message}");
                Environment.Exit(1);
                return;
            }
            Console.WriteLine($"Firebase server stand-in on {server.Url} (data file {Path.GetFullPath(data)})");
            Thread.Sleep(Timeout.Infinite);
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        record Reply(int Status, string ContentType, byte[] Body);

        /// <summary>Thrown to answer a request with an error.</summary>
        class Failure : Exception
        {
            public Failure(Reply reply) { Reply = reply; }
            public Reply Reply { get; }
        }

        static Reply Json(int status, JToken body) => new Reply(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes((body ?? JValue.CreateNull()).ToString(Formatting.None)));
        static Reply Text(int status, string text) => new Reply(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text + "\n"));
        /// <summary>A Google API error (Auth, Storage): {"error": {"code", "message"}}.</summary>
        static Failure ApiError(int code, string message) => new Failure(Json(code, new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } }));

        void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            Reply reply;
            try
            {
                string raw = request.RawUrl;
                int q = raw.IndexOf('?');
                string path = q < 0 ? raw : raw.Substring(0, q);
                var query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                // A body that is not valid JSON gets the Database's flat 400 {"error": message} on
                // every route, Auth included, whereas Google's Auth service answers with its
                // nested error object holding code and message.
                reply = Route(request.HttpMethod, path, query, body.ToArray(), request.ContentType);
            }
            catch (Failure f) { reply = f.Reply; }
            catch (JsonException) { reply = DatabaseError("Invalid data; couldn't parse JSON object, array, or value.").Reply; }
            catch (Exception e) { reply = Json(500, new JObject { ["error"] = e.Message }); }
            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                if (reply.ContentType != null) response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body);
                response.Close();
            }
            catch (Exception) { }
        }

        Reply Route(string method, string path, Dictionary<string, string> query, byte[] body, string contentType)
        {
            const string accounts = "/identitytoolkit.googleapis.com/v1/accounts:";
            if (path.StartsWith("/v0/b/")) return Storage(method, path, query, body, contentType);
            if (path.StartsWith(accounts) && method == "POST") return Auth(path.Substring(accounts.Length), ParseJson(body) as JObject ?? new JObject());
            if (path == "/securetoken.googleapis.com/v1/token" && method == "POST") return Refresh(ParseQuery(Encoding.UTF8.GetString(body).Replace('+', ' ')));
            if (path == "/emulator/action" && method == "GET") return Action(query);
            // Only the request's own HTTP method is passed on, so Firebase's
            // X-HTTP-Method-Override header, which lets a POST stand for PUT, PATCH or DELETE, is
            // not honored.
            if (path.EndsWith(".json")) return Database(method, path.Substring(0, path.Length - 5), query, body);
            return Text(404, "Not found: a Database path ends in .json");
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                result[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }

        /// <summary>Parses JSON keeping date-like strings as they are; null for an empty body.</summary>
        static JToken ParseJson(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            var token = JToken.ReadFrom(reader);
            if (reader.Read()) throw new JsonReaderException("Unexpected content after the value.");
            return token;
        }

        static JToken ParseJson(byte[] body) => ParseJson(Encoding.UTF8.GetString(body));

        /// <summary>Writes the state to the data file (under the lock, after each write).</summary>
        void Save()
        {
            if (dataFile == null) return;
            string temp = dataFile + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(state, Settings));
            File.Move(temp, dataFile, true);
        }
    }
}
