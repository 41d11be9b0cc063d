// Stand-in for the project's Cloud Functions: the server-side steps that derive the nodes the app reads but never writes
// (SlotPrenotazione, ReminderRichiestaPrenotazione, RispostaPrenotazione, Storie, Coupon2) and carry out what the app asks of them:
// cancelling bookings (AnnullaPrenotazione) and deleting venues (ToDeleteLocaleByAdmin, ToDeleteLocaleByUser).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Firebase.Server
{
    public sealed partial class FirebaseServer
    {
        const long Week = 7L * 24 * 60 * 60 * 1000;

        /// <summary>The watched nodes as the functions last saw them: a document whose value changed since fires its trigger once.</summary>
        readonly Dictionary<string, JToken> seen = new Dictionary<string, JToken>();

        /// <summary>The triggers: a step for each document at that depth under the node (onWrite of Node/{id}/...).</summary>
        (string Node, int Depth, Action<string[], JToken, JToken> Step)[] Triggers => new (string, int, Action<string[], JToken, JToken>)[]
        {
            ("AnnullaPrenotazione", 1, OnAnnullaPrenotazione),
            ("InfoSlotPrenotazione", 2, OnInfoSlotPrenotazione),
            ("Prenotazione", 2, OnPrenotazione),
            ("RichiestaPrenotazione", 3, OnRichiestaPrenotazione),
            ("StoriaLoader", 2, OnStoriaLoader),
            ("ToDeleteLocaleByAdmin", 1, (ids, before, after) => OnToDeleteLocale(after, false)),
            ("ToDeleteLocaleByUser", 1, (ids, before, after) => OnToDeleteLocale(after, true)),
        };

        /// <summary>The data loaded at start has been through the functions already.</summary>
        void WatchLoadedState()
        {
            foreach (var trigger in Triggers) seen[trigger.Node] = Find(new[] { trigger.Node })?.DeepClone();
        }

        /// <summary>Runs after each database write (under the lock), until the steps write nothing that fires another.</summary>
        void Functions()
        {
            for (bool fired = true; fired;)
            {
                fired = false;
                foreach (var trigger in Triggers) fired |= Trigger(trigger.Node, trigger.Depth, trigger.Step);
            }
        }

        /// <summary>Calls step(ids, before, after) for each document at that depth under root that changed since the last call.</summary>
        bool Trigger(string root, int depth, Action<string[], JToken, JToken> step)
        {
            var now = Find(new[] { root })?.DeepClone();
            seen.TryGetValue(root, out var before);
            seen[root] = now;
            var changes = new Dictionary<string, (string[] Ids, JToken Before, JToken After)>();
            foreach (var (ids, doc) in Documents(before, depth)) changes[string.Join("/", ids)] = (ids, doc, null);
            foreach (var (ids, doc) in Documents(now, depth))
            {
                string key = string.Join("/", ids);
                var old = changes.TryGetValue(key, out var c) ? c.Before : null;
                if (JToken.DeepEquals(old, doc)) changes.Remove(key);
                else changes[key] = (ids, old, doc);
            }
            foreach (var c in changes.Values)
            {
                try { step(c.Ids, c.Before, c.After); }
                catch (Exception e) { log.WriteLine($"Function on {root}/{string.Join("/", c.Ids)} failed: {e.Message}"); }
            }
            return changes.Count > 0;
        }

        static IEnumerable<(string[] Ids, JToken Doc)> Documents(JToken node, int depth)
        {
            if (node is not JObject obj) yield break;
            foreach (var p in obj.Properties())
            {
                if (depth == 1) { if (p.Value is JObject) yield return (new[] { p.Name }, p.Value); }
                else foreach (var (ids, doc) in Documents(p.Value, depth - 1)) yield return (ids.Prepend(p.Name).ToArray(), doc);
            }
        }

        /// <summary>A cancellation (AnnullaPrenotazione/{idUtente} by the customer, /{idLocale} by the venue) sets the booking to Annullata.</summary>
        void OnAnnullaPrenotazione(string[] ids, JToken before, JToken after)
        {
            if (after == null) return;
            var path = new[] { "Prenotazione", (string)after["IdLocale"], (string)after["IdPrenotazione"] };
            if (path.Any(string.IsNullOrEmpty) || Find(path) is not JObject prenotazione || (int?)prenotazione["Stato"] == 3) return;
            Set(path.Append("Stato").ToArray(), 3);
        }

        /// <summary>A venue's weekly slot (InfoSlotPrenotazione/{idLocale}/{id}) becomes its dated slots, one a week from the first until the expiry.</summary>
        void OnInfoSlotPrenotazione(string[] ids, JToken before, JToken after)
        {
            var path = new[] { "SlotPrenotazione", ids[0], ids[1] };
            if (after == null) { Set(path, null); return; }
            long first = (long?)after["FirstSlotTimestampInizio"] ?? 0, firstEnd = (long?)after["FirstSlotTimestampFine"] ?? 0;
            long expiration = (long?)after["ExpirationTimestamp"] ?? 0;
            var slots = new JObject();
            for (long week = 0; first + week * Week < expiration; week++)
            {
                long start = first + week * Week;
                slots[start.ToString()] = new JObject
                {
                    ["IdInfoSlotPrenotazione"] = ids[1], ["IdLocale"] = ids[0], ["IdSlotPrenotazione"] = start.ToString(),
                    ["TimestampInizio"] = start, ["TimestampFine"] = firstEnd + week * Week, ["PostiTotali"] = after["PostiTotali"],
                    ["PostiOccupati"] = PostiOccupati(ids[0], ids[1], start.ToString()),
                };
            }
            Set(path, slots);
        }

        /// <summary>A booking or answer (Prenotazione/{idLocale}/{id}) is mirrored to the customer (RispostaPrenotazione/{idUtente}/{id}) and counted in its slot.</summary>
        void OnPrenotazione(string[] ids, JToken before, JToken after)
        {
            string utente = (string)(after ?? before)["IdUtente"];
            if (!string.IsNullOrEmpty(utente)) Set(new[] { "RispostaPrenotazione", utente, ids[1] }, after);
            foreach (var doc in new[] { before, after }.Where(d => d != null))
            {
                var slot = new[] { "SlotPrenotazione", ids[0], (string)doc["IdInfoSlotPrenotazione"], (string)doc["IdSlotPrenotazione"] };
                if (!slot.Any(string.IsNullOrEmpty) && Find(slot) is JObject)
                    Set(slot.Append("PostiOccupati").ToArray(), PostiOccupati(ids[0], slot[2], slot[3]));
            }
        }

        /// <summary>The seats of a slot's bookings still standing (AttesaCliente, ClienteArrivato), by booking id.</summary>
        JObject PostiOccupati(string idLocale, string idInfoSlot, string idSlot)
        {
            var posti = new JObject();
            foreach (var p in (Find(new[] { "Prenotazione", idLocale }) as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                if ((string)p.Value["IdInfoSlotPrenotazione"] == idInfoSlot && (string)p.Value["IdSlotPrenotazione"] == idSlot && ((int?)p.Value["Stato"] ?? 0) <= 1)
                    posti[p.Name] = p.Value["Posti"];
            return posti;
        }

        /// <summary>A pending request (RichiestaPrenotazione/{idLocale}/{idUtente}/{idSlot}) is kept for its customer in ReminderRichiestaPrenotazione/{idUtente}/{idRichiesta}.</summary>
        void OnRichiestaPrenotazione(string[] ids, JToken before, JToken after)
        {
            if (before != null) Set(new[] { "ReminderRichiestaPrenotazione", ids[1], (string)before["IdRichiestaPrenotazione"] ?? ids[2] }, null);
            if (after != null) Set(new[] { "ReminderRichiestaPrenotazione", ids[1], (string)after["IdRichiestaPrenotazione"] ?? ids[2] }, after);
        }

        /// <summary>A customer's new photo story (StoriaLoader/{idUtente}/{id}) goes to the venue (Storie/{idLocale}/{idUtente}/{id}, to be verified) and to the customer's coupons (Coupon2/{idUtente}/{id}).</summary>
        void OnStoriaLoader(string[] ids, JToken before, JToken after)
        {
            if (before != null || after == null || string.IsNullOrEmpty((string)after["IDLocale"])) return;
            Set(new[] { "Storie", (string)after["IDLocale"], ids[0], ids[1] }, new JObject
            {
                ["IDLocale"] = after["IDLocale"], ["IDStoria"] = ids[1], ["IDUtente"] = ids[0], ["NomeUtente"] = after["NomeUtente"], ["Immagine"] = after["Immagine"],
                ["Timestamp"] = after["Timestamp"], ["Sconto"] = after["ScontoAsString"], ["TipoPasto"] = after["TipoPasto"], ["Stato"] = 0, ["OnProfile"] = false,
            });
            Set(new[] { "Coupon2", ids[0], ids[1] }, new JObject
            {
                ["IdCliente"] = ids[0], ["IdLocale"] = after["IDLocale"], ["IdStoria"] = ids[1], ["NazioneLocale"] = after["NazioneLocale"],
                ["LocalitaLocale"] = after["LocalitaLocale"], ["NomeLocale"] = after["NomeLocale"], ["InstagramLocale"] = after["InstagramLocale"],
                ["IdPasto"] = after["IdPasto"], ["Sconto"] = after["ScontoAsString"], ["Pasto"] = after["TipoPasto"], ["Timestamp"] = after["Timestamp"], ["Immagine"] = after["Immagine"],
            });
        }

        /// <summary>A venue to delete (refused, deleted or reset by the administrator, or its manager's account deleted): its nodes go, its stories if asked, and with the account the manager's.</summary>
        void OnToDeleteLocale(JToken after, bool account)
        {
            string id = (string)after?["IdLocale"];
            if (string.IsNullOrEmpty(id)) return;
            var locale = new[] { "Locali", (string)after["Nazione"], (string)after["Localita"], id };
            if (!locale.Any(string.IsNullOrEmpty)) Set(locale, null);
            foreach (var node in new[] { "Immagini", "ImmaginiSecondarie", "InstagramLocale", "ToValidate", "InfoSlotPrenotazione" }) Set(new[] { node, id }, null);
            if ((bool?)after["DeleteStories"] == true) Set(new[] { "Storie", id }, null);
            if (account) foreach (var node in new[] { new[] { "Utenti", "Ristoratore", id }, new[] { "Validazione", id } }) Set(node, null);
        }
    }
}
