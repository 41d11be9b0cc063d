/*
 * Keeps three collections directly under the given database node: Validazione entries holding
 * ValidazioneLocale records, and ToValidate and ToDelete entries holding FirebaseString wrappers
 * of a uid, each keyed by that same uid. Each collection has create, single-get and delete calls,
 * and each also has a get-all that flattens the keyed node into a list. Reads catch every
 * exception. Single getters return null on any miss, and get-all methods return null on failure
 * but an empty list when the node is empty. Writes and deletes let errors reach the caller.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;
using System;
using System.Collections.Generic;


namespace DorteTec.Database.Firebase
{
    public class DBValidazioneLocale
    {
        /// <summary>
        /// Node names, each placed directly under the node passed to the constructor rather than
        /// under a shared parent.
        /// </summary>
        public static string VALIDAZIONE = "Validazione";
        public static string TOVALIDATE = "ToValidate";
        public static string TODELETE = "ToDelete";

        public FirebaseDB Validazioni { get; set; }
        public FirebaseDB ToValidate { get; set; }
        public FirebaseDB ToDelete { get; set; }

        public DBValidazioneLocale(FirebaseDB db) {
            Validazioni = db.Node(VALIDAZIONE);
            ToValidate = db.Node(TOVALIDATE);
            ToDelete = db.Node(TODELETE);
        }




        /// <summary>
        /// The key is whatever CreateValidazione used, which is IdRistoratore. Returns null on
        /// failure, on an exception or when the node is missing.
        /// </summary>
        public ValidazioneLocale GetValidazione(string idLocale)
        {
            try
            {
                FirebaseResponse response = Validazioni.Node(idLocale).Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return null;
                    }

                    return JsonConvert.DeserializeObject<ValidazioneLocale>(response.JSONContent);
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;
        }

        /// <summary>
        /// Returns null when the request fails or throws, and an empty list when the node is
        /// missing, because the text null deserialises to a null dictionary. Otherwise it returns
        /// the values in dictionary order, with keys dropped.
        /// </summary>
        public List<ValidazioneLocale> GetAllValidazioni()
        {
            try {

                FirebaseResponse response = Validazioni.Get();
                if (response.Success)
                {
                    Dictionary<string, ValidazioneLocale> keyValueData = JsonConvert.DeserializeObject<Dictionary<string, ValidazioneLocale>>(response.JSONContent);
                    List<ValidazioneLocale> validazioni = new List<ValidazioneLocale>();

                    if (keyValueData == null)
                    {
                        return validazioni;
                    }

                    foreach(KeyValuePair<string, ValidazioneLocale> keyValue in keyValueData)
                    {
                        validazioni.Add(keyValue.Value);
                    }
                    return validazioni;
                }
            }
            catch(Exception e)
            {
                //errore
            }
            return null;
            
        }


        /// <summary>
        /// Keyed by validazione.IdRistoratore, so GetValidazione and DeleteValidazione must be
        /// given that id; Put overwrites any existing entry for it.
        /// </summary>
        public void CreateValidazione (ValidazioneLocale validazione)
        {
            Validazioni.Node(validazione.IdRistoratore).Put(JsonConvert.SerializeObject(validazione));
        }

        public void DeleteValidazione(string idLocale)
        {
            Validazioni.Node(idLocale).Delete();
        }
        
        
        /// <summary>
        /// Follows the same null-versus-empty rule as GetAllValidazioni; each item wraps the uid
        /// that is also its key.
        /// </summary>
        public List<FirebaseString> GetAllToValidate()
        {
            try {

                FirebaseResponse response = ToValidate.Get();
                if (response.Success)
                {
                    Dictionary<string, FirebaseString> keyValueData = JsonConvert.DeserializeObject<Dictionary<string, FirebaseString>>(response.JSONContent);
                    List<FirebaseString> validazioni = new List<FirebaseString>();

                    if (keyValueData == null)
                    {
                        return validazioni;
                    }

                    foreach (KeyValuePair<string, FirebaseString> keyValue in keyValueData)
                    {
                        validazioni.Add(keyValue.Value);
                    }
                    return validazioni;
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;
            
        }


        /// <summary>
        /// The key and the stored value are the same uid, so adding a uid twice still leaves one
        /// entry.
        /// </summary>
        public void CreateToValidate(string uid)
        {
            ToValidate.Node(uid).Put(JsonConvert.SerializeObject(new FirebaseString(uid)));
        }

        /// <summary>
        /// Returns null on failure, on an exception or when the uid has no entry.
        /// </summary>
        public FirebaseString GetToValidate(string uid)
        {
            try
            {
                FirebaseResponse response = ToValidate.Node(uid).Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return null;
                    }

                    return JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent);
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;
        }

        public void DeleteToValidate(string uid)
        {
            ToValidate.Node(uid).Delete();
        }



        /// <summary>
        /// Uses the same layout as CreateToValidate but in the ToDelete node; nothing here stops a
        /// uid from sitting in both nodes at once.
        /// </summary>
        public void CreateToDelete(string uid)
        {
            ToDelete.Node(uid).Put(JsonConvert.SerializeObject(new FirebaseString(uid)));

        }

        public void DeleteToDelete(string uid)
        {
            ToDelete.Node(uid).Delete();
        }

        /// <summary>
        /// Returns null on failure, on an exception or when the uid has no entry.
        /// </summary>
        public FirebaseString GetToDelete(string uid)
        {
            try
            {
                FirebaseResponse response = ToDelete.Node(uid).Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return null;
                    }

                    return JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent);
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;
        }

        /// <summary>
        /// Follows GetAllToValidate for the ToDelete node, including null on failure and an empty
        /// list for an empty node.
        /// </summary>
        public List<FirebaseString> GetAllToDelete()
        {
            try
            {

                FirebaseResponse response = ToDelete.Get();
                if (response.Success)
                {
                    Dictionary<string, FirebaseString> keyValueData = JsonConvert.DeserializeObject<Dictionary<string, FirebaseString>>(response.JSONContent);
                    List<FirebaseString> validazioni = new List<FirebaseString>();

                    if (keyValueData == null)
                    {
                        return validazioni;
                    }

                    foreach (KeyValuePair<string, FirebaseString> keyValue in keyValueData)
                    {
                        validazioni.Add(keyValue.Value);
                    }
                    return validazioni;
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;

        }

    }
}
