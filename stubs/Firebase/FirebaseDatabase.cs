// Stand-in for FirebaseDatabase.net (Firebase.Database): FirebaseClient and its queries, read once over the Realtime Database's REST API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Firebase.Database.Query;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    /// <summary>The root of the queries: the database's base URL, e.g. http://127.0.0.1:9000/.</summary>
    public class FirebaseClient
    {
        internal static readonly HttpClient Http = new HttpClient();
        readonly string baseUrl;

        public FirebaseClient(string baseUrl) { this.baseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"; }

        public FirebaseQuery Child(string resourceName) => new FirebaseQuery(baseUrl, new List<string>(), new List<string>()).Child(resourceName);
    }

    /// <summary>A child of the query's result, its value read as T.</summary>
    public class FirebaseObject<T>
    {
        internal FirebaseObject(T obj) { Object = obj; }
        /// <summary>
        /// The real FirebaseObject also carries the child's Key; this stub keeps only its Object.
        /// </summary>
        public T Object { get; }
    }
}

namespace Firebase.Database.Query
{
    /// <summary>A path with query parameters (orderBy, equalTo), immutable: each call returns a new query.</summary>
    public class FirebaseQuery
    {
        readonly string baseUrl;
        readonly List<string> path, parameters;

        internal FirebaseQuery(string baseUrl, List<string> path, List<string> parameters) { this.baseUrl = baseUrl; this.path = path; this.parameters = parameters; }

        public FirebaseQuery Child(string path)
            => new FirebaseQuery(baseUrl, this.path.Concat(path.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToList(), parameters);

        public FirebaseQuery OrderBy(string propertyName) => With("orderBy", propertyName);
        public FirebaseQuery EqualTo(string value) => With("equalTo", value);

        FirebaseQuery With(string name, string value)
            => new FirebaseQuery(baseUrl, path, parameters.Append(name + "=" + Uri.EscapeDataString(JsonConvert.ToString(value))).ToList());

        /// <summary>Reads the children of the result once: a missing node or no match gives an empty collection.</summary>
        public async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>()
        {
            string url = baseUrl + string.Join("/", path.Select(Uri.EscapeDataString)) + ".json" + (parameters.Count > 0 ? "?" + string.Join("&", parameters) : "");
            using var response = await FirebaseClient.Http.GetAsync(url).ConfigureAwait(false);
            string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode) throw new HttpRequestException($"{(int)response.StatusCode} {url}: {json}");
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            var children = JToken.ReadFrom(reader) switch
            {
                JObject o => o.Properties().Select(p => p.Value),
                JArray a => a.Where(v => v.Type != JTokenType.Null),
                _ => Enumerable.Empty<JToken>(),
            };
            return children.Select(v => new FirebaseObject<T>(v.ToObject<T>())).ToList();
        }
    }
}
