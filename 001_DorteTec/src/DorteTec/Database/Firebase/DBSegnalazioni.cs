/*
 * Stores reports in Firebase under Segnalazioni/Id/timestamp, encrypting the Nome field with the
 * report's Id before writing and decrypting it after every read. Create encrypts the object in
 * place, writes it, then decrypts it again, so the caller's instance ends up in plain text. Get
 * and GetAll return null on an empty node, a failed response or any exception.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using System.Collections.Generic;

namespace DorteTec.Database.Firebase
{
    public class DBSegnalazioni
    {
        public static string SEGNALAZIONI = "Segnalazioni";
        public FirebaseDB Segnalazioni { get; set; }

        public DBSegnalazioni(FirebaseDB db)
        {
            Segnalazioni = db.Node(SEGNALAZIONI);
        }

        /// <summary>
        /// Reads every timestamped entry under the id but returns only the one the loop visits
        /// last, decrypted.
        /// </summary>
        public Segnalazione Get(string id)
        {
            try
            {
                FirebaseResponse response = Segnalazioni
                    .Node(id)
                    .Get();
                if (response.Success)
                {
                    // A missing path comes back as the literal text null; checking it avoids
                    // deserializing to a null dictionary.
                    if (response.JSONContent == "null")
                        return null;
                    var pl = JsonConvert.DeserializeObject<Dictionary<string, Segnalazione>>(response.JSONContent);
                    Segnalazione s = null;
                    foreach (var p in pl)
                        s = p.Value;
                    if (s == null)
                        return null;
                    Decrypt(s);
                    return s;
                }

            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public List<Segnalazione> GetAll()
        {
            var list = new List<Segnalazione>();
            try
            {
                FirebaseResponse response = Segnalazioni
                    .Get();
                if (response.Success)
                {
                    // Unlike the booking readers, an empty node or a failure here yields null, not
                    // an empty list, so callers must check for null.
                    if (response.JSONContent == "null")
                        return null;
                    var pl = JsonConvert.DeserializeObject<
                        Dictionary<string, Dictionary<string, Segnalazione>>
                        >(response.JSONContent);
                    foreach (var p in pl)
                    {
                        foreach (var l in p.Value)
                        {
                            Decrypt(l.Value);
                            list.Add(l.Value);
                        }
                    }
                    return list;
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public void Create(Segnalazione segnalazione)
        {
            Encrypt(segnalazione);
            // The timestamp becomes the child key, so repeated reports for the same Id are kept
            // side by side instead of overwriting one another.
            string time = DateTimeExtensions.GetTimestamp(System.DateTime.UtcNow).ToString();
            Segnalazioni
                .Node(segnalazione.Id)
                .Node(time)
                .Put(JsonConvert.SerializeObject(segnalazione));
            Decrypt(segnalazione);
        }

        /// <summary>
        /// Mutates the object in place and uses its Id as the key, so Id must not change between
        /// Encrypt and Decrypt.
        /// </summary>
        public void Decrypt(Segnalazione segnalazione)
        {
            segnalazione.Nome = Crypto.Decrypt(segnalazione.Nome, segnalazione.Id);
        }
        public void Encrypt(Segnalazione segnalazione)
        {
            segnalazione.Nome = Crypto.Encrypt(segnalazione.Nome, segnalazione.Id);
        }
    }
}
