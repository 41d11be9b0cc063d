/*
 * Keeps the Localita list and the Capoluogo records per area in the Firebase Realtime Database,
 * with Localita data read and written only under the Italia node. Single reads return null on a
 * missing entry, a failed request or any exception. The two list methods fall back to one built-in
 * default entry when nothing is stored.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace DorteTec.Database.Firebase
{
    public class DBLocalitaFirebase
    {
        #region Constants for Firebase fields
        public static string LOCALITA = "Localita";
        public static string CAPOLUOGHI = "Capoluoghi";
        public static string SETCOORDINATELOCALI = "SetCoordinateLocali";
        #endregion
        #region Public/UI properties

        /// <summary>
        /// Reference to the data stored in Firebase with regards to Localita
        /// </summary>
        public FirebaseDB Localita { get; set; }
        public FirebaseDB Capoluoghi { get; set; }
        public FirebaseDB SetCoordinateLocali { get; set; }

        #endregion

        /// <summary>
        /// Fixed defaults built in the constructor and returned by GetAll and GetAllCapoluoghi when
        /// nothing is stored; this class does not write them to the database.
        /// </summary>
        public Localita LocalitaBase;
        public Capoluogo CapoluogoBase;
        public DBLocalitaFirebase(FirebaseDB db)
        {
            FirebaseDB node = db;
            // The nazione is fixed here, so every Localita method works only inside the Italia
            // subtree.
            Localita = node.Node(LOCALITA).Node("Italia");
            Capoluoghi = node.Node(CAPOLUOGHI);
            SetCoordinateLocali = node.Node(SETCOORDINATELOCALI).Node("Italia");

            LocalitaBase = new Localita("Genova", "Italia", "Città Metropolitana di Genova", 44.428527800000005, 8.8114707);
            CapoluogoBase = new Capoluogo("Genova", "Città Metropolitana di Genova");
        }

        public Localita Get(string nome)
        {
            try
            {
                FirebaseResponse response = Localita.Node(nome).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    Localita localita = JsonConvert.DeserializeObject<Localita>(response.JSONContent);
                    return localita;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keyed by Nome, so creating a Localita with an existing name overwrites that entry.
        /// </summary>
        public void Create(Localita localita)
        {
            Localita.Node(localita.Nome).Put(JsonConvert.SerializeObject(localita));
        }

        public void DeleteLocalita(string nome)
        {
            Localita.Node(nome).Delete();
        }

        /// <summary>
        /// An absent node (the "null" body deserializes to a null dictionary) or an empty map
        /// yields a one-item list holding LocalitaBase. A failed response or an exception returns
        /// null instead, so callers get null only on errors.
        /// </summary>
        public List<Localita> GetAll()
        {
            List<Localita> list = new List<Localita>();
            try
            {
                FirebaseResponse response = Localita.Get();
                if (response.Success)
                {
                    Dictionary<string, Localita> localita = JsonConvert.DeserializeObject<Dictionary<string, Localita>>(response.JSONContent);
                    if (localita == null)
                    {
                        list.Add(LocalitaBase);
                        return list;
                    }

                    if (localita.Count < 1)
                    {
                        list.Add(LocalitaBase);
                        return list;
                    }
                    foreach (KeyValuePair<string, Localita> i in localita)
                    {
                        list.Add(i.Value);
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
        /// Capoluoghi are keyed by area. Returns null when the area has none, and on any failure.
        /// </summary>
        public Capoluogo GetCapoluogo(string area)
        {
            try
            {
                FirebaseResponse response = Capoluoghi.Node(area).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    Capoluogo idLocalita = JsonConvert.DeserializeObject<Capoluogo>(response.JSONContent);
                    return idLocalita;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Put overwrites any existing Capoluogo with the same Area.
        /// </summary>
        public void CreateCapoluogo(Capoluogo capoluogo)
        {
            Capoluoghi.Node(capoluogo.Area).Put(JsonConvert.SerializeObject(capoluogo));
        }

        /// <summary>
        /// Mirrors GetAll: a list holding only CapoluogoBase when none are stored, and null on
        /// failure.
        /// </summary>
        public List<Capoluogo> GetAllCapoluoghi()
        {
            List<Capoluogo> list = new List<Capoluogo>();
            try
            {
                FirebaseResponse response = Capoluoghi.Get();
                if (response.Success)
                {
                    Dictionary<string, Capoluogo> idLocalitaAll = JsonConvert.DeserializeObject<Dictionary<string, Capoluogo>>(response.JSONContent);
                    if (idLocalitaAll == null)
                    {
                        list.Add(CapoluogoBase);
                        return list;
                    }

                    if (idLocalitaAll.Count < 1)
                    {
                        list.Add(CapoluogoBase);
                        return list;
                    }
                    foreach (KeyValuePair<string, Capoluogo> i in idLocalitaAll)
                    {
                        list.Add(i.Value);
                    }
                    return list;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
