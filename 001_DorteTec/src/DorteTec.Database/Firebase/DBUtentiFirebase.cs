/*
 * Reads and writes user records in a Firebase Realtime Database tree. The constructor places child
 * nodes for clients, restaurateurs and administrators, plus a Porco node and a
 * GoogleNetworkChecker flag, under a Utenti node. Client and restaurateur objects pass through
 * in-place encrypt and decrypt helpers that use DorteTecModel.Instance.K, so the stored JSON holds
 * encrypted fields while callers work with plain ones. Read methods catch every exception and
 * return null, an empty value or false, while write and delete calls let errors reach the caller.
 * Several methods go through the shared DorteTecModel singleton, so it must be set up before these
 * calls run.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;
using DorteTec.Database.Models;
using DorteTec.Utils;
using System;
using System.Collections.Generic;

namespace DorteTec.Database.Firebase
{
    using Models = DorteTec.Models;

    public class DBUtentiFirebase
    {
        /// <summary>
        /// Each FirebaseDB property is a child node fixed once by the constructor; most methods
        /// append a user id with Node before each request.
        /// </summary>
        public FirebaseDB Clienti { get; set; }
        public FirebaseDB Ristoratori { get; set; }
        public FirebaseDB Amministratori { get; set; }
        public FirebaseDB Pagots { get; set; }
        public FirebaseDB GoogleNetworkChecker { get; set; }


        /// <summary>
        /// DeleteCurrentCliente and DeleteCurrentRistoratore read the current users through
        /// DorteTecModel.Instance.DBUtenti, not through this instance, so these properties only
        /// matter there when this object is that instance.
        /// </summary>
        public Cliente CurrentCliente { get; set; }
        public Ristoratore CurrentRistoratore { get; set; }
        public FirebaseString CurrentAmministratore { get; set; }

        //costanti per il database
        private static string UTENTI = "Utenti";
        private static string AMMINISTRATORI = "Amministratore";
        private static string Pagot = "Porco";
        private static string GOOGLENETWORKCHECKER = "GoogleNetworkChecker";



        /// <summary>
        /// Every node hangs off db/Utenti; for example, the client with id abc is read and written
        /// at Utenti, then the CLIENTE_CHILD node, then abc.
        /// </summary>
        public DBUtentiFirebase(FirebaseDB db)
        {

            FirebaseDB root = db.Node(UTENTI);
            Clienti = root.Node(Cliente.CLIENTE_CHILD);
            Ristoratori = root.Node(Ristoratore.RISTORATORE_CHILD);
            Amministratori = root.Node(AMMINISTRATORI);
            Pagots = root.Node(Pagot);
            GoogleNetworkChecker = root.Node(GOOGLENETWORKCHECKER);
        }

        /// <summary>
        /// Returns null when the request fails, throws, or finds no node; Firebase reports a
        /// missing node as the JSON text null, which is why the content is compared with that
        /// string.
        /// </summary>
        public Cliente GetCliente(string userId)
        {   
            try
            {
                FirebaseResponse response = Clienti.Node(userId).Get();

                if (response.Success) {
                    if(response.JSONContent.Equals("null")) {
                        return null;
                    }
                    Cliente cliente = JsonConvert.DeserializeObject<Cliente>(response.JSONContent);
                    // Fields arrive encrypted, so they are decrypted in place before the object is
                    // returned.
                    DecryptCliente(cliente);
                    return cliente;
                }
            }
            catch(Exception e){
                //errore
            }
            return null;
        }



        /// <summary>
        /// Encrypts in place, writes the whole object with Put, which replaces anything already
        /// under that id, and then decrypts so the caller's object is plain again. If Put throws,
        /// the object is left with encrypted fields.
        /// </summary>
        public void CreateCliente(Cliente cliente)
        {
            EncryptCliente(cliente);
            Clienti.Node(cliente.Id).Put(JsonConvert.SerializeObject(cliente));
            DecryptCliente(cliente);
        }

        /// <summary>
        /// Does nothing when no current client is set; the id comes from the shared model's
        /// DBUtenti.
        /// </summary>
        public void DeleteCurrentCliente()
        {
            if (Models.DorteTecModel.Instance.DBUtenti.CurrentCliente != null)
            {
                Clienti.Node(Models.DorteTecModel.Instance.DBUtenti.CurrentCliente.Id).Delete();
            }
        }

        /// <summary>
        /// Follows the same null rules as GetCliente, and decrypts all eight restaurateur fields
        /// before returning.
        /// </summary>
        public Ristoratore GetRistoratore(string userId)
        {
            try
            {
                FirebaseResponse response = Ristoratori.Node(userId).Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return null;
                    }
                    Ristoratore ristoratore = JsonConvert.DeserializeObject<Ristoratore>(response.JSONContent);
                    DecryptRistoratore(ristoratore);
                    return ristoratore;
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;
            
        }


        /// <summary>
        /// Unlike the single-record getters, a failed request, an exception or an empty node yields
        /// an empty list, never null. The text null deserialises to a null dictionary, which the
        /// check below handles. Each entry is decrypted before being added, and the dictionary keys
        /// are dropped.
        /// </summary>
        public List<Ristoratore> GetAllRistoratori()
        {
            List<Ristoratore> ristoratori = new List<Ristoratore>();
            try
            {
                FirebaseResponse response = Ristoratori.Get();
                if (response.Success)
                {
                    Dictionary<string, Ristoratore> keyValueData = new Dictionary<string, Ristoratore>();

                    keyValueData =  JsonConvert.DeserializeObject<Dictionary<string, Ristoratore>>(response.JSONContent);
                    if (keyValueData != null)
                    {
                        foreach (KeyValuePair<string, Ristoratore> keyValue in keyValueData)
                        {
                            DecryptRistoratore(keyValue.Value);
                            ristoratori.Add(keyValue.Value);
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return ristoratori;
        }

        /// <summary>
        /// Only Email and Localita are encrypted around the Put here; the other fields are written
        /// as the caller set them, and the two are decrypted again afterwards.
        /// </summary>
        public void CreateRistoratore(Ristoratore ristoratore)
        {

            ristoratore.Email = Crypto.Encrypt(ristoratore.Email, Models.DorteTecModel.Instance.K);
            ristoratore.Localita = Crypto.Encrypt(ristoratore.Localita, Models.DorteTecModel.Instance.K);
            Ristoratori.Node(ristoratore.Id).Put(JsonConvert.SerializeObject(ristoratore));
            ristoratore.Email = Crypto.Decrypt(ristoratore.Email, Models.DorteTecModel.Instance.K);
            ristoratore.Localita = Crypto.Decrypt(ristoratore.Localita, Models.DorteTecModel.Instance.K);
        }

        /// <summary>
        /// Uses the encrypt, Put, decrypt sequence over the eight fields of EncryptRistoratore; Put
        /// replaces the whole node for that id.
        /// </summary>
        public void UpdateRistoratore(Ristoratore ristoratore)
        {
            EncryptRistoratore(ristoratore);
            Ristoratori.Node(ristoratore.Id).Put(JsonConvert.SerializeObject(ristoratore));
            DecryptRistoratore(ristoratore);
        }

        /// <summary>
        /// Does nothing when no current restaurateur is set in the shared model's DBUtenti.
        /// </summary>
        public void DeleteCurrentRistoratore()
        {
            if(Models.DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                Ristoratori.Node(Models.DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id).Delete();
            }
        }

        /// <summary>
        /// Deletes whatever id is passed, without first reading the node.
        /// </summary>
        public void DeleteRistoratore(string id)
        {
            Ristoratori.Node(id).Delete();
        }
        /// <summary>
        /// Returns the stored FirebaseString as it is, with no decryption. Returns null on failure,
        /// on an exception or when the node is missing.
        /// </summary>
        public FirebaseString GetAmministratore(string userId)
        {
            try
            {
                FirebaseResponse response = Amministratori.Node(userId).Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return null;
                    }
                    FirebaseString test = JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent);
                    return test;
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return null;
        }

        /// <summary>
        /// Has three outcomes: the stored Nome when the node exists, an empty string when it is
        /// missing, and "Denied" when the request fails or throws. Callers can therefore tell an
        /// absent node from an error.
        /// </summary>
        public string PrendiMarco(string uid)
        {
            try
            {
                FirebaseResponse response = Pagots.Node(uid).Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return "";
                    }
                    else
                    {
                        return JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent).Nome;
                    }
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return "Denied";
        }
        
        /// <summary>
        /// Stores a FirebaseString built from 20 characters of Crypto.RandomString followed by the
        /// uid. For example, uid u1 gives 20 random characters ending in u1. Put replaces any
        /// earlier value.
        /// </summary>
        public void MettiPorco(String uid)
        {
            FirebaseString newPorco = new FirebaseString(DorteTec.Utils.Crypto.RandomString(20) + uid);
            Pagots.Node(uid).Put(JsonConvert.SerializeObject(newPorco));
        }

        /// <summary>
        /// Writes a FirebaseBool of true straight to the GoogleNetworkChecker node, with no id
        /// below it.
        /// </summary>
        public void SetGoogleNetworkChecker()
        {
            FirebaseBool valore = new FirebaseBool(true);
            GoogleNetworkChecker.Put(JsonConvert.SerializeObject(valore));
        }

        /// <summary>
        /// Returns false on failure, on an exception or when the node is missing, and otherwise the
        /// stored Valore. A false result therefore does not distinguish an unset flag from a failed
        /// read.
        /// </summary>
        public bool GetGoogleNetworkChecker()
        {
            try
            {
                FirebaseResponse response = GoogleNetworkChecker.Get();

                if (response.Success)
                {
                    if (response.JSONContent.Equals("null"))
                    {
                        return false;
                    }
                    else
                    {
                        FirebaseBool valore = JsonConvert.DeserializeObject<FirebaseBool>(response.JSONContent);
                        return valore.Valore;
                    }
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return false;
        }

        /// <summary>
        /// Changes the object in place and returns nothing. Calling it twice with no DecryptCliente
        /// in between would encrypt text that is already encrypted, so each call must be paired
        /// with exactly one decrypt.
        /// </summary>
        public void EncryptCliente(Cliente cliente)
        {
            cliente.NomeUtente = Crypto.Encrypt(cliente.NomeUtente, Models.DorteTecModel.Instance.K);
            cliente.Email = Crypto.Encrypt(cliente.Email, Models.DorteTecModel.Instance.K);
            cliente.DataNascita = Crypto.Encrypt(cliente.DataNascita, Models.DorteTecModel.Instance.K);
            cliente.Sesso = Crypto.Encrypt(cliente.Sesso, Models.DorteTecModel.Instance.K);
            cliente.Nome = Crypto.Encrypt(cliente.Nome, Models.DorteTecModel.Instance.K);
            cliente.Cognome = Crypto.Encrypt(cliente.Cognome, Models.DorteTecModel.Instance.K);
        }

        /// <summary>
        /// Reverses EncryptCliente over the same six fields, using the same K.
        /// </summary>
        public void DecryptCliente(Cliente cliente)
        {
            cliente.NomeUtente = Crypto.Decrypt(cliente.NomeUtente, Models.DorteTecModel.Instance.K);
            cliente.Email = Crypto.Decrypt(cliente.Email, Models.DorteTecModel.Instance.K);
            cliente.DataNascita = Crypto.Decrypt(cliente.DataNascita, Models.DorteTecModel.Instance.K);
            cliente.Sesso = Crypto.Decrypt(cliente.Sesso, Models.DorteTecModel.Instance.K);
            cliente.Nome = Crypto.Decrypt(cliente.Nome, Models.DorteTecModel.Instance.K);
            cliente.Cognome = Crypto.Decrypt(cliente.Cognome, Models.DorteTecModel.Instance.K);
        }

        /// <summary>
        /// Covers eight fields; DecryptRistoratore must list the same fields for reads to come back
        /// plain.
        /// </summary>
        public void EncryptRistoratore(Ristoratore ristoratore)
        {
            ristoratore.Email = Crypto.Encrypt(ristoratore.Email, Models.DorteTecModel.Instance.K);
            ristoratore.Localita = Crypto.Encrypt(ristoratore.Localita, Models.DorteTecModel.Instance.K);
            ristoratore.Area = Crypto.Encrypt(ristoratore.Area, Models.DorteTecModel.Instance.K);
            ristoratore.Nazione = Crypto.Encrypt(ristoratore.Nazione, Models.DorteTecModel.Instance.K);
            ristoratore.Indirizzo = Crypto.Encrypt(ristoratore.Indirizzo, Models.DorteTecModel.Instance.K);
            ristoratore.PartitaIVA = Crypto.Encrypt(ristoratore.PartitaIVA, Models.DorteTecModel.Instance.K);
            ristoratore.NomeLocale = Crypto.Encrypt(ristoratore.NomeLocale, Models.DorteTecModel.Instance.K);
            ristoratore.Telefono = Crypto.Encrypt(ristoratore.Telefono, Models.DorteTecModel.Instance.K);
        }

        public void DecryptRistoratore(Ristoratore ristoratore)
        {
            ristoratore.Email = Crypto.Decrypt(ristoratore.Email, Models.DorteTecModel.Instance.K);
            ristoratore.Localita = Crypto.Decrypt(ristoratore.Localita, Models.DorteTecModel.Instance.K);
            ristoratore.Area = Crypto.Decrypt(ristoratore.Area, Models.DorteTecModel.Instance.K);
            ristoratore.Nazione = Crypto.Decrypt(ristoratore.Nazione, Models.DorteTecModel.Instance.K);
            ristoratore.Indirizzo = Crypto.Decrypt(ristoratore.Indirizzo, Models.DorteTecModel.Instance.K);
            ristoratore.PartitaIVA = Crypto.Decrypt(ristoratore.PartitaIVA, Models.DorteTecModel.Instance.K);
            ristoratore.NomeLocale = Crypto.Decrypt(ristoratore.NomeLocale, Models.DorteTecModel.Instance.K);
            ristoratore.Telefono = Crypto.Decrypt(ristoratore.Telefono, Models.DorteTecModel.Instance.K);
        }
    }
}
