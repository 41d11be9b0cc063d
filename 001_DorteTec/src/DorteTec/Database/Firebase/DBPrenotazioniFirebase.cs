/*
 * Maps booking data onto a Firebase tree: the constructor resolves one child node per record kind,
 * and each method writes, deletes or reads JSON at a path built by chaining Node calls with ids
 * such as locale, user, slot or booking. Writes serialize the model with Json.NET and Put it at
 * the full path. Reads fetch a subtree, deserialize it as nested dictionaries whose depth matches
 * the number of key levels left below the node read, and flatten the leaf values into one list.
 * Read methods catch every exception and return whatever the list held at that point, so a failed
 * or empty read looks like no data.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model.Prenotazioni;
using System;
using System.Collections.Generic;

namespace DorteTec.Database.Firebase
{
    /// <summary>
    /// Holds the seven node handles as public settable properties, and every method reads the
    /// property at call time, so replacing one redirects all later calls that use it.
    /// </summary>
    public class DBPrenotazioniFirebase
    {
        /// <summary>
        /// Child key names under the root passed to the constructor; they are public static fields
        /// that are not readonly, so reassigning one only affects instances built afterwards.
        /// </summary>
        public static string INFOSLOTPRENOTAZIONE = "InfoSlotPrenotazione";
        public static string SLOTPRENOTAZIONE = "SlotPrenotazione";
        public static string PRENOTAZIONE = "Prenotazione";
        public static string RICHIESTAPRENOTAZIONE = "RichiestaPrenotazione";
        public static string REMINDERRICHIESTAPRENOTAZIONE = "ReminderRichiestaPrenotazione";
        public static string RISPOSTAPRENOTAZIONE = "RispostaPrenotazione";
        public static string ANNULLAPRENOTAZIONE = "AnnullaPrenotazione";

        //Info slot prenotazioni
        public FirebaseDB InfoSlotPrenotazione { get; set; }

        //Slot Prenotazioni 
        public FirebaseDB SlotPrenotazione { get; set; }

        //Prenotazioni
        public FirebaseDB Prenotazioni { get; set; }

        //Richiesta di Prenotazioni
        public FirebaseDB RichiestaPrenotazione { get; set; }

        //Reminder di Richiesta di Prenotazioni
        public FirebaseDB ReminderRichiestaPrenotazione { get; set; }

        //Risposta per Prenotazioni
        public FirebaseDB RispostaPrenotazione { get; set; }

        //Annullamento di Prenotazioni
        public FirebaseDB AnnullaPrenotazione { get; set; }

        /// <summary>
        /// Resolves each node once from db; the instance keeps no reference to db itself, only to
        /// the seven child nodes.
        /// </summary>
        public DBPrenotazioniFirebase(FirebaseDB db)
        {
            InfoSlotPrenotazione = db.Node(INFOSLOTPRENOTAZIONE);
            SlotPrenotazione = db.Node(SLOTPRENOTAZIONE);
            Prenotazioni = db.Node(PRENOTAZIONE);
            RichiestaPrenotazione = db.Node(RICHIESTAPRENOTAZIONE);
            ReminderRichiestaPrenotazione = db.Node(REMINDERRICHIESTAPRENOTAZIONE);
            RispostaPrenotazione = db.Node(RISPOSTAPRENOTAZIONE);
            AnnullaPrenotazione = db.Node(ANNULLAPRENOTAZIONE);
        }

        /// <summary>
        /// Stores the item at InfoSlotPrenotazione/IdLocale/IdInfoSlotPrenotazione, the two-level
        /// layout that GetAllInfoSlotPrenotazione reads back; writing with the same pair of ids
        /// targets the same path.
        /// </summary>
        public void CreateInfoSlotPrenotazione(InfoSlotPrenotazione item)
        {
            InfoSlotPrenotazione
                .Node(item.IdLocale)
                .Node(item.IdInfoSlotPrenotazione)
                .Put(JsonConvert.SerializeObject(item));
        }

        /// <summary>
        /// Removes the record that CreateInfoSlotPrenotazione writes for the same two ids.
        /// </summary>
        public void DeleteInfoSlotPrenotazione(string idLocale, string idInfoSlotPrenotazione)
        {
            InfoSlotPrenotazione
                .Node(idLocale)
                .Node(idInfoSlotPrenotazione)
                .Delete();
        }

        /// <summary>
        /// Reads InfoSlotPrenotazione/idLocale as a map from slot-info id to record and returns
        /// only the values, dropping the keys.
        /// </summary>
        public List<InfoSlotPrenotazione> GetAllInfoSlotPrenotazione(string idLocale)
        {
            var list = new List<InfoSlotPrenotazione>();
            try
            {
                FirebaseResponse response = InfoSlotPrenotazione
                    .Node(idLocale)
                    .Get();
                // A failed response skips deserialization and leaves the list empty.
                if (response.Success)
                {
                    // When the locale has no data the content deserializes to null and the foreach
                    // throws; the catch below turns that into an empty list.
                    var r = JsonConvert.DeserializeObject<Dictionary<string, Model.Prenotazioni.InfoSlotPrenotazione>>(response.JSONContent);
                    foreach (var item in r)
                    {
                        list.Add(item.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Expects two key levels under the locale node, for example SlotPrenotazione/L1/A/B, and
        /// returns every leaf record from all first-level keys in one list.
        /// </summary>
        public List<Model.Prenotazioni.SlotPrenotazione> GetAllSlotPrenotazione(string idLocale)
        {
            var list = new List<SlotPrenotazione>();
            try
            {
                FirebaseResponse response = SlotPrenotazione
                    .Node(idLocale)
                    .Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, SlotPrenotazione>>
                        >(response.JSONContent);
                    foreach (var item in r)
                    {
                        foreach (var p in item.Value)
                        {
                            list.Add(p.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Reads only one locale's bookings, one key level deep, matching the locale/booking path
        /// that CreatePrenotazione writes.
        /// </summary>
        public List<Prenotazione> GetAllPrenotazioni(string idLocale)
        {
            var list = new List<Prenotazione>();
            try
            {
                FirebaseResponse response = Prenotazioni
                    .Node(idLocale)
                    .Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<Dictionary<string, Prenotazione>>(response.JSONContent);
                    foreach (var item in r)
                    {
                        list.Add(item.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Reads the whole Prenotazioni node, so it needs two loops, locale key first and then
        /// booking id; for example {L1:{P1,P2}, L2:{P3}} yields three bookings.
        /// </summary>
        public List<Prenotazione> GetAllPrenotazioni()
        {
            var list = new List<Prenotazione>();
            try
            {
                FirebaseResponse response = Prenotazioni.Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, Prenotazione>>
                        >(response.JSONContent);
                    foreach (var item in r)
                    {
                        foreach (var p in item.Value)
                        {
                            list.Add(p.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Writes at Prenotazioni/IdLocale/IdPrenotazione; both GetAllPrenotazioni overloads expect
        /// exactly these two levels below the node.
        /// </summary>
        public void CreatePrenotazione(Prenotazione prenotazione)
        {
            Prenotazioni
                .Node(prenotazione.IdLocale)
                .Node(prenotazione.IdPrenotazione)
                .Put(JsonConvert.SerializeObject(prenotazione));
        }

        /// <summary>
        /// Keyed by locale, then user, then slot, so a user holds one request per slot per locale,
        /// and a second request for the same triple goes to the same path.
        /// </summary>
        public void CreateRichiestaPrenotazione(RichiestaPrenotazione richiesta)
        {
            RichiestaPrenotazione
                .Node(richiesta.IdLocale)
                .Node(richiesta.IdUtente)
                .Node(richiesta.IdSlotPrenotazione)
                .Put(JsonConvert.SerializeObject(richiesta));
        }

        /// <summary>
        /// Deletes the request at the same three-level path that CreateRichiestaPrenotazione uses.
        /// </summary>
        public void DeleteRichiestaPrenotazione(string idLocale, string idUtente, string idSlotPrenotazione)
        {
            RichiestaPrenotazione
                .Node(idLocale)
                .Node(idUtente)
                .Node(idSlotPrenotazione)
                .Delete();
        }

        /// <summary>
        /// Reads the entire request node and walks all three key levels (locale, user, slot) to
        /// collect every request of every locale.
        /// </summary>
        public List<RichiestaPrenotazione> GetAllRichiestePrenotazione()
        {
            var list = new List<RichiestaPrenotazione>();
            try
            {
                FirebaseResponse response = RichiestaPrenotazione
                    .Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, Dictionary<string, RichiestaPrenotazione>>>
                        >(response.JSONContent);
                    foreach (var item in r)
                    {
                        foreach (var p in item.Value)
                        {
                            foreach (var q in p.Value)
                            {
                                list.Add(q.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Reads one locale, so only the user and slot levels remain; for example
        /// RichiestaPrenotazione/L1 holding {U7:{S3:r}} yields [r].
        /// </summary>
        public List<RichiestaPrenotazione> GetAllRichiestePrenotazione(string idLocale)
        {
            var list = new List<RichiestaPrenotazione>();
            try
            {
                FirebaseResponse response = RichiestaPrenotazione
                    .Node(idLocale)
                    .Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, RichiestaPrenotazione>>
                        >(response.JSONContent);
                    foreach (var item in r)
                    {
                        foreach (var p in item.Value)
                        {
                            list.Add(p.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Reminders are keyed by user with one level below, and their records deserialize to the
        /// same RichiestaPrenotazione type as requests.
        /// </summary>
        public List<RichiestaPrenotazione> GetAllReminderRichiestaPrenotazione(string idUtente)
        {
            var list = new List<RichiestaPrenotazione>();
            try
            {
                FirebaseResponse response = ReminderRichiestaPrenotazione
                    .Node(idUtente)
                    .Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<Dictionary<string, RichiestaPrenotazione>>(response.JSONContent);
                    foreach (var item in r)
                    {
                        list.Add(item.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Replies are read per user, one level deep, and deserialize to Prenotazione rather than
        /// to a separate reply type.
        /// </summary>
        public List<Prenotazione> GetAllRispostePrenotazioni(string idUtente)
        {
            var list = new List<Prenotazione>();

            try
            {
                FirebaseResponse response = RispostaPrenotazione
                    .Node(idUtente)
                    .Get();
                if (response.Success)
                {
                    var r = JsonConvert.DeserializeObject<Dictionary<string, Prenotazione>>(response.JSONContent);
                    foreach (var item in r)
                    {
                        list.Add(item.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Annullamento di Prenotazioni
        /// </summary>
        /// <param name="item">richiesta di annullamento</param>
        public void CreateAnnullaPrenotazione(AnnullaPrenotazione item)
        {
            // The flag picks the key: the locale id when IsRistoratore is true, otherwise the user
            // id.
            if (item.IsRistoratore)
            {
                // Puts the item directly on the key with no id level below, so each key holds a
                // single cancellation record and a later call for the same key writes over it.
                AnnullaPrenotazione
                .Node(item.IdLocale)
                .Put(JsonConvert.SerializeObject(item));
            }
            else
            {
                AnnullaPrenotazione
                .Node(item.IdUtente)
                .Put(JsonConvert.SerializeObject(item));
            }
        }
    }
}
