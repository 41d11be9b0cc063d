// Stand-in for Cloud Storage for Firebase's REST API (/v0/b/{bucket}/o): upload, metadata with the download token, download, delete.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Firebase.Server
{
    public sealed partial class FirebaseServer
    {
        class StoredObject
        {
            public string ContentType, Token, Updated, Data;
        }

        /// <summary>POST .../o?name=NAME uploads the body; GET .../o/NAME gives the metadata, with alt=media the bytes; DELETE .../o/NAME deletes (NAME URL-escaped, '/' as %2F).</summary>
        Reply Storage(string method, string path, Dictionary<string, string> query, byte[] body, string contentType)
        {
            var parts = path.Split('/', 6);
            if (parts.Length < 5 || parts[4] != "o") throw ApiError(404, "Not Found.");
            string bucket = Uri.UnescapeDataString(parts[3]);
            string name = parts.Length == 6 ? Uri.UnescapeDataString(parts[5]) : query.GetValueOrDefault("name");
            if (string.IsNullOrEmpty(name)) throw ApiError(400, "Missing object name.");
            // Nothing here checks an auth token or security rules, unlike Cloud Storage for
            // Firebase, which applies its rules to each request.
            lock (gate)
            {
                if (method == "POST" && parts.Length == 5)
                {
                    var created = new StoredObject
                    {
                        ContentType = contentType ?? "application/octet-stream", Token = Guid.NewGuid().ToString(),
                        Updated = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), Data = Convert.ToBase64String(body),
                    };
                    state.Objects[bucket + "/" + name] = created;
                    Save();
                    return Json(200, Metadata(bucket, name, created));
                }
                if (!state.Objects.TryGetValue(bucket + "/" + name, out var stored)) throw ApiError(404, "Not Found.");
                if (method == "GET")
                    return query.GetValueOrDefault("alt") == "media" ? new Reply(200, stored.ContentType, Convert.FromBase64String(stored.Data)) : Json(200, Metadata(bucket, name, stored));
                if (method == "DELETE")
                {
                    state.Objects.Remove(bucket + "/" + name);
                    Save();
                    return new Reply(204, null, Array.Empty<byte>());
                }
            }
            throw ApiError(405, "Method not allowed.");
        }

        /// <summary>
        /// Only these fields are returned, while the real service also sends others, such as
        /// generation and md5Hash.
        /// </summary>
        static JObject Metadata(string bucket, string name, StoredObject stored) => new JObject
        {
            ["name"] = name, ["bucket"] = bucket, ["contentType"] = stored.ContentType, ["size"] = Convert.FromBase64String(stored.Data).Length.ToString(),
            ["timeCreated"] = stored.Updated, ["updated"] = stored.Updated, ["downloadTokens"] = stored.Token,
        };
    }
}
