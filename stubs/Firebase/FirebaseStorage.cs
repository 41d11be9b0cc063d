// Stand-in for FirebaseStorage.net (Firebase.Storage): objects uploaded, their download URL and deletion, over Firebase Storage's REST API.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Storage
{
    public class FirebaseStorageOptions
    {
        /// <summary>Gives the user's ID token, sent as "Authorization: Firebase {token}".</summary>
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }
        /// <summary>Whether a cancelled upload throws (uploads here are never cancelled).</summary>
        public bool ThrowOnCancel { get; set; }
    }

    /// <summary>
    /// A bucket. A bucket name (x.appspot.com) is Google's; an http(s) URL is the server's base, optionally followed by the bucket name
    /// (http://127.0.0.1:9000/ is the bucket "default" there): objects live at {base}/v0/b/{bucket}/o.
    /// </summary>
    public class FirebaseStorage
    {
        internal static readonly HttpClient Http = new HttpClient();

        public FirebaseStorage(string storageBucket, FirebaseStorageOptions options = null)
        {
            Options = options ?? new FirebaseStorageOptions();
            if (Uri.TryCreate(storageBucket, UriKind.Absolute, out var url) && url.Scheme.StartsWith("http"))
            {
                string bucket = url.AbsolutePath.Trim('/');
                ObjectsUrl = url.GetLeftPart(UriPartial.Authority) + "/v0/b/" + Uri.EscapeDataString(bucket.Length > 0 ? bucket : "default") + "/o";
            }
            else ObjectsUrl = "https://firebasestorage.googleapis.com/v0/b/" + storageBucket + "/o";
        }

        internal FirebaseStorageOptions Options { get; }
        internal string ObjectsUrl { get; }

        public FirebaseStorageReference Child(string childRoot) => new FirebaseStorageReference(this, childRoot);
    }

    /// <summary>An object's path in the bucket.</summary>
    public class FirebaseStorageReference
    {
        readonly FirebaseStorage storage;
        readonly string path;

        internal FirebaseStorageReference(FirebaseStorage storage, string path) { this.storage = storage; this.path = path.Trim('/'); }

        public FirebaseStorageReference Child(string name) => new FirebaseStorageReference(storage, path + "/" + name.Trim('/'));

        /// <summary>Uploads the stream and returns the object's download URL.</summary>
        public async Task<string> PutAsync(Stream stream)
        {
            var content = new StreamContent(stream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            using var response = await Send(HttpMethod.Post, storage.ObjectsUrl + "?name=" + Uri.EscapeDataString(path), content).ConfigureAwait(false);
            return await GetDownloadUrlAsync().ConfigureAwait(false);
        }

        /// <summary>The URL that downloads the object: its metadata's download token added to its address.</summary>
        public async Task<string> GetDownloadUrlAsync()
        {
            string url = storage.ObjectsUrl + "/" + Uri.EscapeDataString(path);
            using var response = await Send(HttpMethod.Get, url, null).ConfigureAwait(false);
            var metadata = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            return url + "?alt=media&token=" + ((string)metadata["downloadTokens"])?.Split(',').First();
        }

        /// <summary>Deletes the object (one already gone is no error).</summary>
        public async Task DeleteAsync()
        {
            using var response = await Send(HttpMethod.Delete, storage.ObjectsUrl + "/" + Uri.EscapeDataString(path), null, HttpStatusCode.NotFound).ConfigureAwait(false);
        }

        async Task<HttpResponseMessage> Send(HttpMethod method, string url, HttpContent content, HttpStatusCode? accepted = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            string token = storage.Options.AuthTokenAsyncFactory == null ? null : await storage.Options.AuthTokenAsyncFactory().ConfigureAwait(false);
            if (!string.IsNullOrEmpty(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Firebase", token);
            var response = await FirebaseStorage.Http.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode && response.StatusCode != accepted)
                throw new HttpRequestException($"{(int)response.StatusCode} {method} {url}: {await response.Content.ReadAsStringAsync().ConfigureAwait(false)}");
            return response;
        }
    }
}
