/*
 * Keeps stories in Firebase under Storie/locale/user/story, plus a separate StoriaLoader tree
 * keyed by user, then story. Writes build or take a Storia, encrypt NomeUtente in place with the
 * user id, Put the JSON and then decrypt, so the caller's object stays readable; reads decrypt
 * each record before returning it. Deletes work on a single story, on a whole locale, or on the
 * locale currently selected in the shared DorteTecModel instance.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;
using DorteTec.Database.Models;
using DorteTec.Models;
using DorteTec.Utils;
using System;
using System.Collections.Generic;

namespace DorteTec.Database.Firebase
{
    public class DBStorieFirebase
    {
        //Storie del Locale
        public static string STORIE = "Storie";
        public static string STORIALOADER = "StoriaLoader";

        public FirebaseDB Storie { get; set; }
        public FirebaseDB StoriaLoader { get; set; }

        public DBStorieFirebase(FirebaseDB db)
        {
            Storie = db.Node(STORIE);
            StoriaLoader = db.Node(STORIALOADER);
        }

        /// <summary>
        /// Reads one story by its full three-level path and returns null when the path holds no
        /// data, the response fails or anything throws.
        /// </summary>
        public Storia Get(string idLocale, string idUtente, string idStoria)
        {
            try
            {
                FirebaseResponse response = Storie
                    .Node(idLocale)
                    .Node(idUtente)
                    .Node(idStoria)
                    .Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                        return null;
                    var item = JsonConvert.DeserializeObject<Storia>(response.JSONContent);
                    Decrypt(item);
                    return item;
                }

            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Walks the user and story levels under a locale; for example {U1:{S1,S2}} gives two
        /// stories. A locale with no data gives an empty list, while a failed response or an
        /// exception gives null.
        /// </summary>
        public List<Storia> GetAll(string idLocale)
        {
            try
            {
                FirebaseResponse response = Storie
                    .Node(idLocale)
                    .Get();
                if (response.Success)
                {
                    var ul = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, Storia>>
                        >(response.JSONContent);
                    var list = new List<Storia>();
                    // Json.NET returns null for the literal null body of a missing path, so this
                    // check turns an empty locale into an empty list.
                    if (ul == null)
                        return list;
                    foreach (var u in ul)
                    {
                        foreach (var l in u.Value)
                        {
                            Decrypt(l.Value);
                            list.Add(l.Value);
                        }
                    }
                    return list;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Same read and flattening as GetAll with no extra filter, so both return the same stories
        /// for a locale.
        /// </summary>
        public List<Storia> GetAllOnProfile(string idLocale)
        {
            try
            {
                FirebaseResponse response = Storie
                    .Node(idLocale)
                    .Get();
                if (response.Success)
                {
                    var ul = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, Storia>>
                        >(response.JSONContent);
                    var list = new List<Storia>();

                    if (ul == null)
                        return list;

                    foreach (var u in ul)
                    {
                        foreach (var l in u.Value)
                        {
                            Decrypt(l.Value);
                            list.Add(l.Value);
                        }
                    }
                    return list;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Builds the Storia from the arguments and stores it at the same locale/user/story path
        /// that Get reads.
        /// </summary>
        public void Create(string idLocale, string idStoria, string idUtente, string nomeUtente, string immagine, long timestamp, string sconto, TIPO_PASTO tipoPasto)
        {
            var storia = new Storia(idLocale, idStoria, idUtente, nomeUtente, immagine, timestamp, sconto, tipoPasto);
            Encrypt(storia);
            Storie
                .Node(idLocale)
                .Node(idUtente)
                .Node(idStoria)
                .Put(JsonConvert.SerializeObject(storia));
            // Restores the plain name on the local object after the encrypted copy has been
            // serialized.
            Decrypt(storia);
        }

        /// <summary>
        /// Uses the ids stored on storia to pick the path, so changing IDLocale, IDUtente or
        /// IDStoria writes to a new path and leaves the old record in place.
        /// </summary>
        public void Update(Storia storia)
        {
            Encrypt(storia);
            Storie
                .Node(storia.IDLocale)
                .Node(storia.IDUtente)
                .Node(storia.IDStoria)
                .Put(JsonConvert.SerializeObject(storia));
            Decrypt(storia);
        }

        public void Delete(string idLocale, string idUtente, string idStoria)
        {
            Storie
                .Node(idLocale)
                .Node(idUtente)
                .Node(idStoria)
                .Delete();
        }

        /// <summary>
        /// Removes every story of the locale selected in the shared model and does nothing when no
        /// locale is selected.
        /// </summary>
        public void DeleteCurrentLocale()
        {
            if(DorteTecModel.Instance.DBLocali.CurrentLocale != null)
                Storie.Node(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale).Delete();
        }

        /// <summary>
        /// Removes the whole locale subtree, with all users and stories in it.
        /// </summary>
        public void DeleteLocale(string id)
        {
            Storie.Node(id).Delete();
        }

        /// <summary>
        /// The user id is the key for NomeUtente, so a record must be decrypted with the same
        /// IDUtente it was encrypted with.
        /// </summary>
        public void Decrypt(Storia storia)
        {
            storia.NomeUtente = Crypto.Decrypt(storia.NomeUtente, storia.IDUtente);
        }

        public void Encrypt(Storia storia)
        {
            storia.NomeUtente = Crypto.Encrypt(storia.NomeUtente, storia.IDUtente);
        }

        /// <summary>
        /// Writes the loader record as it is, with no Encrypt step, under
        /// StoriaLoader/IDUtente/IDStoria; nothing in this class reads these records back.
        /// </summary>
        internal void CreateStoriaLoader(StoriaLoader storiaLoader)
        {
            StoriaLoader.Node(storiaLoader.IDUtente)
                .Node(storiaLoader.IDStoria)
                .Put(JsonConvert.SerializeObject(storiaLoader));
        }
    }
}
