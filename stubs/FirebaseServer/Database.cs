// Stand-in for the Firebase Realtime Database's REST API: GET/PUT/PATCH/POST/DELETE of /{path}.json and its query parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Firebase.Server
{
    public sealed partial class FirebaseServer
    {
        const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        static readonly char[] BadKeyChars = { '.', '$', '#', '[', ']', '/' };
        static readonly string[] Filters = { "equalTo", "startAt", "endAt", "limitToFirst", "limitToLast" };
        long lastPushTime;
        readonly int[] lastPushRandom = new int[12];

        static Failure DatabaseError(string message) => new Failure(Json(400, new JObject { ["error"] = message }));

        /// <summary>One Database request on the node at path (the URL path without ".json").</summary>
        Reply Database(string method, string path, Dictionary<string, string> query, byte[] body)
        {
            var keys = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            if (keys.Any(k => k.IndexOfAny(BadKeyChars) >= 0)) throw DatabaseError("Invalid path: keys must not contain . $ # [ ] or /");
            // No security rules are evaluated and any auth or access_token query parameter is
            // ignored, so every read and write goes through, whereas the Firebase Realtime
            // Database checks each request against the database's rules.
            lock (gate)
            {
                switch (method)
                {
                    case "GET":
                        // GET only ever answers with a snapshot: a request with Accept:
                        // text/event-stream gets no stream of changes, where Firebase keeps the
                        // connection open and sends put and patch events.
                        return Json(200, Query(Find(keys), query));
                    case "PUT":
                        // The X-Firebase-ETag and if-match headers never reach this method, so no
                        // ETag is returned and conditional writes are not checked, unlike
                        // Firebase.
                        var value = ParseJson(body);
                        Set(keys, value);
                        Functions();
                        Save();
                        // A print=silent query is ignored here and the written value is echoed
                        // with 200, where Firebase answers 204 with no body.
                        return Json(200, value);
                    case "POST":
                        string id = PushId();
                        Set(keys.Append(id).ToArray(), ParseJson(body));
                        Functions();
                        Save();
                        return Json(200, new JObject { ["name"] = id });
                    case "PATCH":
                        if (ParseJson(body) is not JObject patch) throw DatabaseError("Invalid data; a PATCH takes an object.");
                        foreach (var p in patch.Properties()) Set(keys.Concat(p.Name.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray(), p.Value);
                        Functions();
                        Save();
                        return Json(200, patch);
                    case "DELETE":
                        Set(keys, null);
                        Functions();
                        Save();
                        return Json(200, null);
                }
            }
            return Text(405, "Method not allowed");
        }

        JToken Find(string[] keys)
        {
            var node = state.Database;
            foreach (var key in keys) node = (node as JObject)?[key];
            return node;
        }

        /// <summary>Writes value at the path (null deletes), creating parents and dropping the objects left empty, as Firebase keeps no empty nodes.</summary>
        void Set(string[] keys, JToken value)
        {
            if (keys.Any(k => k.IndexOfAny(BadKeyChars) >= 0)) throw DatabaseError("Invalid path: keys must not contain . $ # [ ] or /");
            value = Normalize(value);
            if (keys.Length == 0)
            {
                state.Database = value;
                return;
            }
            var parents = new List<JObject>();
            for (int i = 0; i < keys.Length; i++)
            {
                var node = i == 0 ? state.Database as JObject : parents[i - 1][keys[i - 1]] as JObject;
                if (node == null)
                {
                    if (value == null) return;
                    node = new JObject();
                    if (i == 0) state.Database = node;
                    else parents[i - 1][keys[i - 1]] = node;
                }
                parents.Add(node);
            }
            if (value != null) parents[^1][keys[^1]] = value;
            else parents[^1].Remove(keys[^1]);
            for (int i = parents.Count - 1; i >= 0 && parents[i].Count == 0; i--)
            {
                if (i == 0) state.Database = null;
                else parents[i - 1].Remove(keys[i - 1]);
            }
        }

        /// <summary>The value as Firebase stores it: arrays become objects keyed by index, nulls and empty objects vanish; keys are checked.</summary>
        static JToken Normalize(JToken token)
        {
            if (token is JArray array) token = new JObject(array.Select((v, i) => new JProperty(i.ToString(CultureInfo.InvariantCulture), v)));
            if (token is JObject obj)
            {
                var result = new JObject();
                foreach (var p in obj.Properties())
                {
                    // Every key containing a dot is refused, including Firebase's own special keys
                    // such as .sv for server values, .priority and .value, which Firebase accepts
                    // and resolves.
                    if (p.Name.Length == 0 || p.Name.IndexOfAny(BadKeyChars) >= 0) throw DatabaseError($"Invalid data; key \"{p.Name}\" must not be empty or contain . $ # [ ] or /");
                    var value = Normalize(p.Value);
                    if (value != null) result[p.Name] = value;
                }
                return result.Count == 0 ? null : result;
            }
            return token == null || token.Type == JTokenType.Null ? null : token.DeepClone();
        }

        /// <summary>The value as Firebase returns it: an object whose keys are mostly the indexes 0..n comes back as an array.</summary>
        static JToken Output(JToken token)
        {
            if (token is not JObject obj) return token?.DeepClone();
            var children = obj.Properties().Select(p => new JProperty(p.Name, Output(p.Value))).ToList();
            var indexes = children.Select(p => IntKey(p.Name, out int i) && i >= 0 ? i : -1).ToList();
            if (indexes.All(i => i >= 0) && indexes.Count * 2L > indexes.Max() + 1L)
            {
                var items = new JToken[indexes.Max() + 1];
                for (int i = 0; i < children.Count; i++) items[indexes[i]] = children[i].Value;
                return new JArray(items.Select(v => v ?? JValue.CreateNull()));
            }
            return new JObject(children);
        }

        /// <summary>The node, or with shallow its keys, or with orderBy its children filtered by startAt/endAt/equalTo and limitToFirst/limitToLast.</summary>
        static JToken Query(JToken node, Dictionary<string, string> query)
        {
            if (query.TryGetValue("shallow", out var shallow) && shallow == "true")
            {
                if (query.ContainsKey("orderBy") || Filters.Any(query.ContainsKey)) throw DatabaseError("Mixing 'shallow' and querying parameters is not supported");
                return node is JObject o ? new JObject(o.Properties().Select(p => new JProperty(p.Name, p.Value is JObject ? true : p.Value))) : Output(node);
            }
            if (!query.ContainsKey("orderBy"))
            {
                if (Filters.Any(query.ContainsKey)) throw DatabaseError("orderBy must be defined when other query parameters are defined");
                return Output(node);
            }
            if (Parameter(query, "orderBy") is not JValue { Type: JTokenType.String } orderBy) throw DatabaseError("orderBy must be a valid JSON encoded path");
            string by = (string)orderBy;
            bool byKey = by == "$key";
            // $priority is refused here, though Firebase can order children by it.
            if (!byKey && by != "$value" && by.StartsWith("$")) throw DatabaseError($"orderBy {by} is not supported");
            JToken start = Parameter(query, "startAt"), end = Parameter(query, "endAt"), equal = Parameter(query, "equalTo");
            if (equal != null) start = end = equal;
            if (byKey && new[] { start, end }.Any(v => v != null && v.Type != JTokenType.String)) throw DatabaseError("orderBy=\"$key\" takes string bounds");
            Func<JToken, JToken, int> compare = byKey ? (a, b) => KeyCompare((string)a, (string)b) : ValueCompare;
            // Children are filtered and sorted without any .indexOn rule, whereas Firebase rejects
            // an orderBy on an unindexed child with a 400 error.
            var items = ((node as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                .Select(p => (p.Name, p.Value, By: byKey ? (JToken)p.Name : by == "$value" ? p.Value : Child(p.Value, by)))
                .Where(x => (start == null || compare(x.By, start) >= 0) && (end == null || compare(x.By, end) <= 0))
                .OrderBy(x => x, Comparer<(string Name, JToken Value, JToken By)>.Create((x, y) => compare(x.By, y.By) is int c && c != 0 ? c : KeyCompare(x.Name, y.Name)))
                .ToList();
            if (Limit(query, "limitToFirst") is int first) items = items.Take(first).ToList();
            if (Limit(query, "limitToLast") is int last) items = items.Skip(Math.Max(0, items.Count - last)).ToList();
            return new JObject(items.Select(x => new JProperty(x.Name, Output(x.Value))));
        }

        static JToken Parameter(Dictionary<string, string> query, string name)
        {
            if (!query.TryGetValue(name, out var text)) return null;
            JToken value;
            try { value = ParseJson(text); }
            catch (Newtonsoft.Json.JsonException) { value = null; }
            if (value is not JValue) throw DatabaseError($"{name}: the value must be a JSON primitive (strings in quotes)");
            return value;
        }

        static int? Limit(Dictionary<string, string> query, string name)
        {
            var value = Parameter(query, name);
            if (value == null) return null;
            if (value.Type != JTokenType.Integer || (long)value < 0) throw DatabaseError($"{name} must be a non-negative integer");
            return (int)value;
        }

        static JToken Child(JToken value, string path)
        {
            foreach (var key in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) value = (value as JObject)?[key];
            return value;
        }

        static bool IntKey(string key, out int value)
            => int.TryParse(key, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value) && value.ToString(CultureInfo.InvariantCulture) == key;

        /// <summary>Firebase's key order: keys that are 32-bit integers first, by value; then the others as strings.</summary>
        static int KeyCompare(string a, string b)
        {
            bool ia = IntKey(a, out int x), ib = IntKey(b, out int y);
            return ia && ib ? x.CompareTo(y) : ia != ib ? (ia ? -1 : 1) : string.CompareOrdinal(a, b);
        }

        /// <summary>Firebase's value order: null, false, true, numbers, strings, objects.</summary>
        static int ValueCompare(JToken a, JToken b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            return ra == 3 ? ((double)a).CompareTo((double)b) : ra == 4 ? string.CompareOrdinal((string)a, (string)b) : 0;
        }

        static int Rank(JToken v) => v == null || v.Type == JTokenType.Null ? 0
            : v.Type == JTokenType.Boolean ? ((bool)v ? 2 : 1)
            : v.Type is JTokenType.Integer or JTokenType.Float ? 3
            : v.Type == JTokenType.String ? 4 : 5;

        /// <summary>A push id like Firebase's: 8 characters of the time in ms, then 12 random ones, incremented within the same ms so ids sort in creation order.</summary>
        string PushId()
        {
            long now = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastPushTime);
            if (now == lastPushTime)
            {
                int i = lastPushRandom.Length - 1;
                while (i >= 0 && lastPushRandom[i] == 63) lastPushRandom[i--] = 0;
                if (i >= 0) lastPushRandom[i]++;
            }
            else
            {
                for (int i = 0; i < lastPushRandom.Length; i++) lastPushRandom[i] = Random.Shared.Next(64);
            }
            lastPushTime = now;
            var id = new char[20];
            for (int i = 7; i >= 0; i--, now /= 64) id[i] = PushChars[(int)(now % 64)];
            for (int i = 0; i < 12; i++) id[8 + i] = PushChars[lastPushRandom[i]];
            return new string(id);
        }
    }
}
