/*
 * Reads and writes analytics records under the Analytics child of the given Firebase database:
 * access counters per uid, story lists per locale, story counters per place, and view counts per
 * locale and user. The constructor resolves each child node once, and every method then does a
 * blocking Get or Put on one of them, converting with Json.NET. The Cliente, Ristoratore and view
 * updates are read-modify-write: they call the matching Get, which tells an absent node (null)
 * apart from a failed read (a sentinel value), and write only after a usable read. Client counters
 * and views also read the current client from DorteTecModel.Instance.
 */
using System;
using System.Threading.Tasks;
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;
using DorteTec.Models;
using DorteTec.Utils.Extensions;

namespace DorteTec.Database.Firebase
{
    public class DBAnalyticsFirebase
    {
        /// <summary>
        /// Child key names under Analytics. The constructor reads them only once, so reassigning
        /// these static fields later affects only instances built afterwards.
        /// </summary>
        public static string ACCESSI                  = "Accessi";
        public static string ACCESSICLIENTE           = "AccessiCliente";
        public static string ACCESSIRISTORATORE       = "AccessiRistoratore";
        public static string STORIE                   = "Storie";
        public static string STORIESINGOLE            = "StorieSingole";
        public static string STORIENONVELVATIX         = "StorieNonVelvaTix";
        public static string VISUALIZZAZIONILOCALE    = "VisualizzazioniLocale";

        public FirebaseDB OldAccessi { get; set; }                  // path Analytics/Accessi
        public FirebaseDB AccessiCliente { get; set; }              // path Analytics/AccessiCliente
        public FirebaseDB AccessiRistoratore { get; set; }          // path Analytics/AccessiRistoratore
        public FirebaseDB Storie { get; set; }                      // path Analytics/Storie
        public FirebaseDB StorieSingole { get; set; }               // path Analytics/StorieSingole
        public FirebaseDB StorieNonVelvaTix { get; set; }            // path Analytics/StorieNonVelvaTix
        public FirebaseDB VisualizzazioniLocale { get; set; }       // path Analytics/VisualizzazioniLocale

        public DBAnalyticsFirebase(FirebaseDB db)
        {
            FirebaseDB analyticDB = db.Node("Analytics");
            OldAccessi = analyticDB.Node(ACCESSI);
            AccessiCliente = analyticDB.Node(ACCESSICLIENTE);
            AccessiRistoratore = analyticDB.Node(ACCESSIRISTORATORE);
            Storie = analyticDB.Node(STORIE);
            StorieSingole = analyticDB.Node(STORIESINGOLE);
            StorieNonVelvaTix = analyticDB.Node(STORIENONVELVATIX);
            VisualizzazioniLocale = analyticDB.Node(VISUALIZZAZIONILOCALE);
        }

        /// <summary>
        /// Has three outcomes: the stored counter, null when no record exists, or a new counter
        /// with Id "Errore" when the request fails or throws. Callers must check for that sentinel
        /// before using the counter as real data.
        /// </summary>
        public ClienteAccessCounter GetAccessiCliente(string uid)
        {
            try
            {
                FirebaseResponse response = AccessiCliente.Node(uid).Get();
                if (response.Success)
                {
                    // The Firebase REST API returns the text null for a missing key. Returning
                    // null here lets UpdateAccessiCliente create a first record instead of
                    // skipping the write.
                    if (response.JSONContent == "null")
                        return null;
                    return JsonConvert.DeserializeObject<ClienteAccessCounter>(response.JSONContent);
                }
                else
                    return new ClienteAccessCounter()
                    {
                        Id = "Errore"
                    };
            }
            catch (Exception) { }
            // Reached only after an exception in the try block. It gives the same sentinel as a
            // failed response.
            return new ClienteAccessCounter()
            {
                Id = "Errore"
            };
        }

        /// <summary>
        /// Either increments the stored counter or creates one with Count 1. Without a current
        /// client, the new record gets "-" for birth date and sex. Every exception is swallowed, so
        /// the caller never learns that a write failed.
        /// </summary>
        public void UpdateAccessiCliente(string uid)
        {
            try
            {
                ClienteAccessCounter accessCounter = GetAccessiCliente(uid);
                if (accessCounter != null)
                {
                    // A failed read has to return here. Falling through to the create branches
                    // would overwrite an existing count with 1.
                    if (accessCounter.Id == "Errore")
                        return;
                    accessCounter.Count++;
                    // Birth date and sex are refreshed only when a current client is set.
                    // Otherwise the stored values are kept.
                    if (DorteTecModel.Instance.DBUtenti.CurrentCliente != null)
                    {
                        accessCounter.DataNascita = DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita;
                        accessCounter.Sesso = DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso;
                    }
                    accessCounter.LastAccessTimestamp = DateTime.UtcNow.GetTimestamp();
                    // The count is checked after the increment. A stored 2 becomes 3, and 3 < 4,
                    // so NeedsTutorial is true; a stored 3 becomes 4, so it is false. The create
                    // branches below leave NeedsTutorial unchanged.
                    if (accessCounter.Count < 4)
                        DorteTecModel.Instance.NeedsTutorial = true;
                    else
                        DorteTecModel.Instance.NeedsTutorial = false;
                    // Put writes the whole serialized counter, so every field is rewritten, not
                    // only Count.
                    AccessiCliente.Node(uid).Put(JsonConvert.SerializeObject(accessCounter));
                }
                else if (DorteTecModel.Instance.DBUtenti.CurrentCliente != null)
                    AccessiCliente.Node(uid).Put(JsonConvert.SerializeObject(new ClienteAccessCounter(uid, 1,
                        DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita, 
                        DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso, 
                        DateTime.UtcNow.GetTimestamp())));
                else
                    AccessiCliente.Node(uid).Put(JsonConvert.SerializeObject(new ClienteAccessCounter(uid, 1, "-", "-", DateTime.UtcNow.GetTimestamp())));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns null on a failed response or an exception. An empty node gives an empty list,
        /// because the JSON null becomes a null dictionary. Otherwise it returns one counter per
        /// child key, and the keys themselves are dropped.
        /// </summary>
        public System.Collections.Generic.List<ClienteAccessCounter> GetAllAccessiCliente()
        {
            try
            {
                FirebaseResponse response = AccessiCliente.Get();
                if (response.Success)
                {
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, ClienteAccessCounter>>(response.JSONContent);
                    var list = new System.Collections.Generic.List<ClienteAccessCounter>();
                    if (dict == null)
                        return list;
                    foreach (var item in dict)
                        list.Add(item.Value);
                    return list;
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Same three-way result as GetAccessiCliente: the counter, null for an absent node, or the
        /// "Errore" sentinel on failure.
        /// </summary>
        public RistoratoreAccessCounter GetAccessiRistoratore(string uid)
        {
            try
            {
                FirebaseResponse response = AccessiRistoratore.Node(uid).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                        return null;
                    return JsonConvert.DeserializeObject<RistoratoreAccessCounter>(response.JSONContent);
                }
                else
                    return new RistoratoreAccessCounter()
                    {
                        Id = "Errore"
                    };
            }
            catch (Exception) { }
            return new RistoratoreAccessCounter()
            {
                Id = "Errore"
            };
        }

        /// <summary>
        /// Same flow as UpdateAccessiCliente, without the demographic fields or the tutorial flag.
        /// It skips on the sentinel, otherwise increments and stamps the time, or creates a record
        /// with Count 1.
        /// </summary>
        public void UpdateAccessiRistoratore(string uid)
        {
            try
            {
                RistoratoreAccessCounter accessCounter = GetAccessiRistoratore(uid);
                if (accessCounter != null)
                {
                    if (accessCounter.Id == "Errore")
                        return;
                    accessCounter.Count++;
                    accessCounter.LastAccessTimestamp = DateTime.UtcNow.GetTimestamp();
                    AccessiRistoratore.Node(uid).Put(JsonConvert.SerializeObject(accessCounter));
                }
                else
                    AccessiRistoratore.Node(uid).Put(JsonConvert.SerializeObject(new RistoratoreAccessCounter(uid, 1, DateTime.UtcNow.GetTimestamp())));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same null, empty and flattening rules as GetAllAccessiCliente.
        /// </summary>
        public System.Collections.Generic.List<RistoratoreAccessCounter> GetAllAccessiRistoratore()
        {
            try
            {
                FirebaseResponse response = AccessiRistoratore.Get();
                if (response.Success)
                {
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, RistoratoreAccessCounter>>(response.JSONContent);
                    var list = new System.Collections.Generic.List<RistoratoreAccessCounter>();
                    if (dict == null)
                        return list;
                    foreach (var item in dict)
                        list.Add(item.Value);
                    return list;
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Has no try/catch and no sentinel. A failed response also gives null, so callers cannot
        /// tell a failure from an absent record, and exceptions propagate.
        /// </summary>
        public OldAccessCounter GetOldAccessi(string uid)
        {
            FirebaseResponse response = OldAccessi.Node(uid).Get();
            if (response.Success)
            {
                if (response.JSONContent == "null")
                    return null;
                return JsonConvert.DeserializeObject<OldAccessCounter>(response.JSONContent);
            }
            else
                return null;
        }

        /// <summary>
        /// Precondition: when isRistoratore is false, CurrentCliente must be non-null, because both
        /// branches dereference it without a check. Since GetOldAccessi maps a failed read to null,
        /// such a failure leads to the create branch and a Put with Count 1.
        /// </summary>
        public void UpdateOldAccessi(string uid, bool isRistoratore)
        {
            OldAccessCounter accessCounter = GetOldAccessi(uid);
            if (accessCounter != null)
            {
                accessCounter.Count++;
                if (!isRistoratore)
                {
                    accessCounter.DataNascita = DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita;
                    accessCounter.Sesso = DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso;
                }
                else
                {
                    // Ristoratore records always store "-" placeholders, replacing any earlier
                    // values.
                    accessCounter.DataNascita = "-";
                    accessCounter.Sesso = "-";
                }
                accessCounter.LastAccessTimestamp = DateTime.UtcNow.GetTimestamp();
                OldAccessi.Node(uid).Put(JsonConvert.SerializeObject(accessCounter));
            }
            else
            {
                if (isRistoratore)
                    OldAccessi.Node(uid).Put(JsonConvert.SerializeObject(new OldAccessCounter(uid, 1, "-", "-", DateTime.UtcNow.GetTimestamp(), isRistoratore)));
                else
                    OldAccessi.Node(uid).Put(JsonConvert.SerializeObject(new OldAccessCounter(uid, 1,
                        DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita,
                        DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso,
                        DateTime.UtcNow.GetTimestamp(), isRistoratore)));
            }
        }

        /// <summary>
        /// Exceptions from Get or from deserialization reach the caller. Null means a failed
        /// response, and an empty list means an empty node.
        /// </summary>
        public System.Collections.Generic.List<OldAccessCounter> GetAllOldAccessi()
        {
            FirebaseResponse response = OldAccessi.Get();
            if (response.Success)
            {
                var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, OldAccessCounter>>(response.JSONContent);
                var list = new System.Collections.Generic.List<OldAccessCounter>();
                if (dict == null)
                    return list;
                foreach (var item in dict)
                    list.Add(item.Value);
                return list;
            }
            else
                return null;
        }
     
        /// <summary>
        /// Reads Storie/stato/localita, which must nest three more string-keyed levels above each
        /// StoriaCounter, and flattens them into one list with all keys dropped. A shape mismatch
        /// throws inside DeserializeObject; the catch turns that into null, the same result as a
        /// failed response.
        /// </summary>
        public System.Collections.Generic.List<StoriaCounter> GetAllStorieFromLocalita(string stato, string localita)
        {
            try
            {
                FirebaseResponse response = Storie.Node(stato).Node(localita).Get();
                if (response.Success)
                {
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, StoriaCounter>>>>(response.JSONContent);
                    var list = new System.Collections.Generic.List<StoriaCounter>();
                    if (dict == null)
                        return list;
                    foreach (var itemGiorno in dict)
                        foreach(var itemIdStoria in itemGiorno.Value)
                            foreach(var itemStoriaCounter in itemIdStoria.Value)
                                list.Add(itemStoriaCounter.Value);
                    return list;
                }
            } catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Replaces the whole list stored under idLocale. The response is ignored, and errors reach
        /// the caller.
        /// </summary>
        public void UpdateStorieSingole(string idLocale, System.Collections.Generic.List<StoriaFinta> storieFinte)
        {
            string serializedStorie = JsonConvert.SerializeObject(storieFinte);
            StorieSingole.Node(idLocale).Put(serializedStorie);
        }

        /// <summary>
        /// Returns null on a failed response or on unreadable JSON. A missing node's null text also
        /// deserializes to null.
        /// </summary>
        public System.Collections.Generic.List<StoriaFinta> GetStorieSingole(string idLocale)
        {
            FirebaseResponse response = StorieSingole.Node(idLocale).Get();
            if (response.Success)
            {
                try
                {
                    System.Collections.Generic.List<StoriaFinta> list = JsonConvert.DeserializeObject<System.Collections.Generic.List<StoriaFinta>>(response.JSONContent);
                    return list;
                } catch (Exception) { return null; }
            }
            else
                return null;
        }

        /// <summary>
        /// Merges the lists of every idLocale into one flat list. For an empty node the dictionary
        /// is null and the foreach throws, so the caller gets null rather than an empty list. The
        /// same happens if any locale's value is null, because AddRange throws on null.
        /// </summary>
        public System.Collections.Generic.List<StoriaFinta> GetStorieSingole()
        {
            System.Collections.Generic.List<StoriaFinta> allStories = new System.Collections.Generic.List<StoriaFinta>(); 
            FirebaseResponse response = StorieSingole.Get();
            if (response.Success)
            {
                try
                {
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<StoriaFinta>>>(response.JSONContent);
                    foreach (var item in dict)
                        allStories.AddRange(item.Value);

                    return allStories;
                } catch (Exception) { return null; }
            }
            else
                return null;
        }
        
        /// <summary>
        /// Same replace-whole-list write as UpdateStorieSingole, but under the StorieNonVelvaTix
        /// node.
        /// </summary>
        public void UpdateStorieNonVelvaTix(string idLocale, System.Collections.Generic.List<StoriaFinta> storieFinte)
        {
            string serializedStorie = JsonConvert.SerializeObject(storieFinte);
            StorieNonVelvaTix.Node(idLocale).Put(serializedStorie);
        }

        /// <summary>
        /// Same contract as GetStorieSingole(idLocale), applied to StorieNonVelvaTix.
        /// </summary>
        public System.Collections.Generic.List<StoriaFinta> GetStorieNonVelvaTix(string idLocale)
        {
            FirebaseResponse response = StorieNonVelvaTix.Node(idLocale).Get();
            if (response.Success)
            {
                try
                {
                    System.Collections.Generic.List<StoriaFinta> list = JsonConvert.DeserializeObject<System.Collections.Generic.List<StoriaFinta>>(response.JSONContent);
                    return list;
                }
                catch (Exception) { return null; }
            }
            else
                return null;
        }

        /// <summary>
        /// Same merge and the same null-on-empty behaviour as GetStorieSingole().
        /// </summary>
        public System.Collections.Generic.List<StoriaFinta> GetStorieNonVelvaTix()
        {
            System.Collections.Generic.List<StoriaFinta> allStories = new System.Collections.Generic.List<StoriaFinta>();
            FirebaseResponse response = StorieNonVelvaTix.Get();
            if (response.Success)
            {
                try
                {
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<StoriaFinta>>>(response.JSONContent);
                    foreach (var item in dict)
                        allStories.AddRange(item.Value);

                    return allStories;
                } catch (Exception) { return null; }
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the view record for one user in one locale, null if absent, or a sentinel with
        /// "-" ids and Count -1 on failure or exception. UpdateViews relies on Count == -1 to tell
        /// these cases apart.
        /// </summary>
        public VisualizzazioneLocale GetViews(string idLocale, string idUtente)
        {
            try
            {
                FirebaseResponse response = VisualizzazioniLocale.Node(idLocale).Node(idUtente).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                        return null;
                    return JsonConvert.DeserializeObject<VisualizzazioneLocale>(response.JSONContent);
                }
                else
                    return new VisualizzazioneLocale("-", "-", -1);                    
            } catch(Exception) { }
            return new VisualizzazioneLocale("-", "-", -1);
        }

        /// <summary>
        /// The work runs synchronously despite the async signature. The result is false only when
        /// the read failed. It is true in every other case, including when the Put throws or when
        /// nothing is written because there is no current client.
        /// </summary>
        public async Task<bool> UpdateViews(string idLocale, string idUtente)
        {
            try
            {
                VisualizzazioneLocale views = GetViews(idLocale, idUtente);
                if (views != null)
                {
                    if (views.Count == -1)
                        return await Task.FromResult(false);
                    // Example: a stored Count of 4 becomes 5, and the whole record is written
                    // back.
                    views.Count++;
                    VisualizzazioniLocale.Node(idLocale).Node(idUtente).Put(JsonConvert.SerializeObject(views));
                }
                else
                {
                    // A first view is recorded only while a current client is set.
                    if (DorteTecModel.Instance.DBUtenti.CurrentCliente != null)
                        VisualizzazioniLocale.Node(idLocale).Node(idUtente).Put(JsonConvert.SerializeObject(new VisualizzazioneLocale(idLocale, idUtente, 1)));
                }
            }
            catch (Exception) { }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Flattens VisualizzazioniLocale/idLocale/idUtente into one list. The empty cases differ:
        /// an empty node returns null, while a failed response or an exception returns the empty
        /// list allocated above.
        /// </summary>
        public System.Collections.Generic.List<VisualizzazioneLocale> GetAllViews()
        {
            System.Collections.Generic.List<VisualizzazioneLocale> allViews = new System.Collections.Generic.List<VisualizzazioneLocale>();
            try
            {
                FirebaseResponse response = VisualizzazioniLocale.Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                        return null;
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, VisualizzazioneLocale>>>(response.JSONContent);
                    if (dict != null)
                    {
                        foreach (var itemIdLocale in dict)
                            foreach (var itemViews in itemIdLocale.Value)
                                allViews.Add(itemViews.Value);
                    }
                }
            }
            catch (Exception) { }
            return allViews;
        }      
    }
}
