/*
 * Reads and writes version numbers stored as JSON longs under a Versione node, with one child per
 * key such as ClienteAndroid or RistoratoreIos.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace DorteTec.Database.Firebase
{
    public class DBVersione
    {
        //Costanti
        private static string VERSIONE = "Versione";
        public static string CLIENTEANDROID = "ClienteAndroid";
        public static string CLIENTEIOS = "ClienteIos";
        public static string RISTORATOREANDROID = "RistoratoreAndroid";
        public static string RISTORATOREIOS = "RistoratoreIos";


        public FirebaseDB Versione { get; set; }

        public DBVersione(FirebaseDB db)
        {

            Versione = db.Node(VERSIONE);
            

        }


        /// <summary>
        /// Returns an empty dictionary on failure or on an exception. If the node is missing, the
        /// text null deserialises to null, so callers can also receive null.
        /// </summary>
        public Dictionary<string, long> GetVersioni()
        {
            Dictionary<string, long> versioni = new Dictionary<string, long>();
            try
            {
                FirebaseResponse response = Versione.Get();
                if (response.Success)
                {
                    versioni = JsonConvert.DeserializeObject<Dictionary<string, long>>(response.JSONContent);
                }
            }
            catch (Exception e)
            {
                //errore
            }
            return versioni;
        }

        /// <summary>
        /// Writes the number as a bare JSON value under Versione/type. Any string is accepted, so a
        /// name outside the four constants adds a new child.
        /// </summary>
        public void UpdateVersione(long versione, string type)
        {
            Versione.Node(type).Put(JsonConvert.SerializeObject(versione));
        }
    }
}
