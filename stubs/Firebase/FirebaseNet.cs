// Stand-in for FirebaseNet's FirebaseDB and FirebaseResponse: a Realtime Database node read and written synchronously over the REST API.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace FirebaseNet.Database.Firebase
{
    /// <summary>A node of the database: its URL is the base URL (e.g. http://127.0.0.1:9000/) and the escaped keys below it.</summary>
    public class FirebaseDB
    {
        static readonly HttpClient Http = new HttpClient();
        readonly string uri;

        public FirebaseDB(string baseUri) { uri = baseUri; }

        public FirebaseDB Node(string node)
        {
            if (node.Contains('/')) throw new FormatException("Node must not contain '/', use NodePath instead.");
            return new FirebaseDB(uri.TrimEnd('/') + "/" + Uri.EscapeDataString(node));
        }

        public FirebaseResponse Get() => Send(HttpMethod.Get, null);
        public FirebaseResponse Put(string jsonData) => Send(HttpMethod.Put, jsonData);
        public FirebaseResponse Delete() => Send(HttpMethod.Delete, null);

        /// <summary>Sends the request and waits for the answer (the real client blocks too); a failed connection is an unsuccessful response.</summary>
        FirebaseResponse Send(HttpMethod method, string json)
        {
            try
            {
                string url = uri.EndsWith("/") || new Uri(uri).AbsolutePath == "/" ? uri.TrimEnd('/') + "/.json" : uri + ".json";
                var request = new HttpRequestMessage(method, url);
                if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                using var response = Http.Send(request);
                using var reader = new StreamReader(response.Content.ReadAsStream());
                return new FirebaseResponse(response.IsSuccessStatusCode, reader.ReadToEnd());
            }
            catch (Exception e) when (e is HttpRequestException or IOException or TaskCanceledException)
            {
                return new FirebaseResponse(false, null);
            }
        }
    }

    public class FirebaseResponse
    {
        public FirebaseResponse(bool success, string jsonContent) { Success = success; JSONContent = jsonContent; }
        public bool Success { get; }
        /// <summary>The response's body: the node's JSON ("null" when it has no data).</summary>
        public string JSONContent { get; }
    }
}
