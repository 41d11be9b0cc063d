/*
 * Reads and writes Locale records and their side data in a Firebase Realtime Database tree,
 * synchronously, through FirebaseDB node references built once in the constructor from a root
 * node. Each kind of data lives under its own top-level node. Most keys nest as nazione, then
 * localita or area, then an id, so the same path parts must be passed to the Add, Get and Delete
 * methods for one item. Most read methods swallow exceptions and return null, an empty list or a
 * partial list, while write methods let exceptions reach the caller. FindByChildValue alone uses a
 * separate FirebaseClient for an ordered, filtered async query.
 */
using FirebaseNet.Database.Firebase;
using Firebase.Database;
using Firebase.Database.Query;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Utils.Extensions;
using DorteTec.Models;
using DorteTec.Utils;

namespace DorteTec.Database.Firebase
{
    public class DBLocaliFirebase
    {
        #region Constants for Firebase fields
        /// <summary>
        /// Top-level node names; the constructor resolves each one directly under the root node
        /// passed in.
        /// </summary>
        public static string LOCALI = "Locali";
        public static string INEVIDENZA = "InEvidenza";
        public static string POPOLARI = "Popolari";
        public static string TIMERPOPOLARI = "TimerPopolari";
        public static string IMMAGINI = "Immagini";
        public static string IMMAGINISECONDARIE = "ImmaginiSecondarie";
        public static string PESI = "Pesi";
        public static string INSTAGRAMLOCALE = "InstagramLocale";
        public static string DISATTIVI = "Disattivi";
        public static string PREFERITI = "Preferiti";

        /// <summary>
        /// Nodes that receive the deletion requests written by DeleteLocale, split by whether the
        /// request came from an admin or a user.
        /// </summary>
        public static string TODELETELOCALEBYUSER = "ToDeleteLocaleByUser";
        public static string TODELETELOCALEBYADMIN = "ToDeleteLocaleByAdmin";

        #endregion
        #region Public/UI properties

        /// <summary>
        /// Set once in the constructor; each method descends from these with further Node calls on
        /// every request.
        /// </summary>
        public FirebaseDB Locali { get; set; }
      
        public FirebaseDB InEvidenza { get; set; }
        public FirebaseDB Popolari { get; set; }
        public FirebaseDB TimerPopolari { get; set; }

        public FirebaseDB Immagini { get; set; }
        public FirebaseDB ImmaginiSecondarie { get; set; }
        public FirebaseDB Pesi { get; set; }

        public FirebaseDB InstagramLocale { get; set; }
        public FirebaseDB Disattivi { get; set; }

        public FirebaseDB Preferiti { get; set; }

        public FirebaseDB ToDeleteLocaleByUser { get; set; }
        public FirebaseDB ToDeleteLocaleByAdmin { get; set; }

        /// <summary>
        /// Last Locale loaded by UpdateCurrentLocale, or null when the last lookup found nothing.
        /// </summary>
        public Locale CurrentLocale { get; set; }
        /// <summary>
        /// Async client pointed at FirebaseSettings.DBUrl; only FindByChildValue uses it, for
        /// ordered and filtered queries.
        /// </summary>
        public FirebaseClient FilterQueriesClient { get; set; }

        #endregion

        /// <summary>
        /// db must be the database root, because every node is resolved under it; passing a child
        /// node would shift every path this class uses.
        /// </summary>
        public DBLocaliFirebase(FirebaseDB db)
        {
            FirebaseDB node = db;
            Locali = node.Node(LOCALI);
            InEvidenza = node.Node(INEVIDENZA);
            Popolari = node.Node(POPOLARI);
            TimerPopolari = node.Node(TIMERPOPOLARI);
            Immagini = node.Node(IMMAGINI);
            ImmaginiSecondarie = node.Node(IMMAGINISECONDARIE);
            Pesi = node.Node(PESI);
            InstagramLocale = node.Node(INSTAGRAMLOCALE);
            Disattivi = node.Node(DISATTIVI);
            Preferiti = node.Node(PREFERITI);

            ToDeleteLocaleByUser = node.Node(TODELETELOCALEBYUSER);
            ToDeleteLocaleByAdmin = node.Node(TODELETELOCALEBYADMIN);
            FilterQueriesClient = new FirebaseClient(FirebaseSettings.DBUrl);
        }

        /// <summary>
        /// Reads Locali/{nazione}/{localita}/{idLocale}. A missing path comes back as the JSON text
        /// "null", which is checked before deserializing. That case, a failed response and any
        /// exception all return null, so callers cannot tell them apart.
        /// </summary>
        public Locale Get(string idLocale, string nazione, string localita)
        {
            try
            {
                FirebaseResponse response = Locali.Node(nazione).Node(localita).Node(idLocale).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    Locale restaurant = JsonConvert.DeserializeObject<Locale>(response.JSONContent);
                    return restaurant;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Put replaces the whole record. It is keyed by idLocale rather than locale.IdLocale, and
        /// Delete uses locale.IdLocale, so the two must agree for Delete to reach the same record.
        /// </summary>
        public void Update(string idLocale, Locale locale)
        {
            Locali.Node(locale.Nazione).Node(locale.Localita).Node(idLocale).Put(JsonConvert.SerializeObject(locale));   
        }

        public void Delete(Locale locale)
        {
            Locali.Node(locale.Nazione).Node(locale.Localita).Node(locale.IdLocale).Delete();
        }

        /// <summary>
        /// Removes the whole Locali/Italia subtree, meaning every localita and every Locale under
        /// it; other nazione nodes and the side nodes such as Immagini or InEvidenza are left as
        /// they are.
        /// </summary>
        public void DeleteAll()
        {
            Locali.Node("Italia").Delete();
        }

        /// <summary>
        /// Looks up the Locale whose id equals the current ristoratore's own Id, using that
        /// ristoratore's Nazione and Localita as the path.
        /// </summary>
        public void UpdateCurrentLocale()
        {
            try
            {
                Locale locale = Get(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id,
                    DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, 
                    DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita);
                if (locale != null)
                {
                    // CurrentLocale is replaced only when the fetched record differs by Equals,
                    // and it is set to null when Get finds nothing. If anything throws, for
                    // example a null CurrentRistoratore, the previous value stays.
                    if (CurrentLocale!=null)
                    {
                        if (!locale.Equals(CurrentLocale))
                        {
                            CurrentLocale = locale;
                        }
                    }
                    else
                    {
                        CurrentLocale = locale;
                    }
                }
                else
                {
                    CurrentLocale = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends one Get per entry in localita, each returning a map from id to Locale under
        /// Locali/{nazione}/{item.Nome}; only the map values are kept.
        /// </summary>
        public List<Locale> GetAll(string nazione, List<Localita> localita)
        {
            List<Locale> list = new List<Locale>();
            // An exception outside the parse step ends the loop, and the list built up to that
            // point is returned.
            try
            {
                foreach (Localita item in localita)
                {
                    FirebaseResponse response = Locali.Node(nazione).Node(item.Nome).Get();
                    if (response.Success)
                    {
                        Dictionary<string, Locale> locali = new Dictionary<string, Locale>();
                        try
                        {
                            // A localita whose JSON fails to parse is skipped and the loop goes
                            // on. A "null" body deserializes to null and is passed over by the
                            // check below.
                            locali = JsonConvert.DeserializeObject<Dictionary<string, Locale>>(response.JSONContent);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (locali != null)
                        {
                            foreach (KeyValuePair<string, Locale> i in locali)
                            {

                                // Records that fail IsValid are kept only in the Admin app
                                // version, so the same data yields a shorter list in other
                                // versions.
                                if (i.Value.IsValid)
                                {
                                    list.Add(i.Value);
                                }
                                else if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                                {
                                    list.Add(i.Value);
                                }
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
        /// Works like the overload above, but reads every entry of
        /// DorteTecModel.Instance.AllLocalita whose Area equals area. If none match, no request is
        /// made and the list is empty.
        /// </summary>
        public List<Locale> GetAll(string nazione, string area)
        {
            List<Locale> list = new List<Locale>();
            try
            {
                foreach (Localita item in DorteTecModel.Instance.AllLocalita.Where(x => x.Area == area))
                {

                    FirebaseResponse response = Locali.Node(nazione).Node(item.Nome).Get();
                    if (response.Success)
                    {
                        Dictionary<string, Locale> locali = new Dictionary<string, Locale>();
                        try
                        {
                            locali = JsonConvert.DeserializeObject<Dictionary<string, Locale>>(response.JSONContent);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (locali != null)
                        {
                            foreach (KeyValuePair<string, Locale> i in locali)
                            {
                                if (i.Value.IsValid)
                                {
                                    list.Add(i.Value);
                                }
                                else if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                                {
                                    list.Add(i.Value);
                                }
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
        /// Fetches all of Locali/Italia in one request and walks its two levels, localita name then
        /// id, applying the same IsValid/Admin filter. The nazione is fixed to Italia here. An
        /// empty, unparsable or failed response gives an empty list.
        /// </summary>
        public List<Locale> GetAll()
        {
            List<Locale> list = new List<Locale>();
            try
            {
                FirebaseResponse response = Locali.Node("Italia").Get();
                if (response.Success)
                {
                    Dictionary<string, Dictionary<string, Locale>> localiLocalita = new Dictionary<string, Dictionary<string, Locale>>();

                    try
                    {
                        localiLocalita = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Locale>>>(response.JSONContent);
                    }
                    catch (Exception)
                    {
                        return list;
                    }
                    if (localiLocalita == null)
                    {
                        return list;
                    }

                    foreach (KeyValuePair<string, Dictionary<string, Locale>> x in localiLocalita)
                    {
                        foreach (KeyValuePair<string, Locale> i in x.Value)
                        {
                            if (i.Value.IsValid)
                            {
                                list.Add(i.Value);
                            }
                            else if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                            {
                                list.Add(i.Value);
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
        /// Queries Locali/{nazione}/{localita} ordered by field and keeps only children whose field
        /// equals value. It returns the deserialized objects without their keys. Nothing is caught,
        /// so query or network errors surface from the awaited task.
        /// </summary>
        public async Task<List<Locale>> FindByChildValue(string nazione, string localita, string field, string value)
        {
            var queryResult = await FilterQueriesClient.Child(LOCALI)
                                 .Child(nazione)
                                 .Child(localita)
                                 .OrderBy(field)
                                 .EqualTo(value)
                                 .OnceAsync<Locale>();

            List<Locale> locali = new List<Locale>();

            foreach (FirebaseObject<Locale> x in queryResult)
            {
               locali.Add(x.Object);
            }

            return await Task.FromResult(locali);
        }

        /// <summary>
        /// Immagini/{uid} holds a FirebaseString wrapper, and its Nome is the stored image value.
        /// Returns null when nothing is stored, when the response fails or when parsing throws.
        /// </summary>
        public string GetImmagine(string uid)
        {
            try
            {
                FirebaseResponse response = Immagini.Node(uid).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    string immagine = JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent).Nome;
                    return immagine;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Put replaces any earlier value, so each uid keeps a single main image.
        /// </summary>
        public void SetImmagine(string uid, string immagine)
        {
            Immagini.Node(uid).Put(JsonConvert.SerializeObject(new FirebaseString(immagine)));
        }

        public void DeleteImmagine(string uid)
        {
            Immagini.Node(uid).Delete();
        }

        /// <summary>
        /// Returns an empty list when ImmaginiSecondarie/{uid} is absent, but null when the request
        /// fails or the body cannot be parsed, so callers must handle both results.
        /// </summary>
        public List<FirebaseImage> GetImmaginiSecondarie(string uid)
        {
            List<FirebaseImage> list = new List<FirebaseImage>();
            try
            {
                FirebaseResponse response = ImmaginiSecondarie.Node(uid).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return list;
                    }
                    // The keys are the idImmagine values written by SetImmagineSecondaria. Only
                    // the FirebaseImage values are returned, in the dictionary's enumeration
                    // order.
                    Dictionary<string, FirebaseImage> immagini = JsonConvert.DeserializeObject<Dictionary<string, FirebaseImage>>(response.JSONContent);
                    foreach (KeyValuePair<string, FirebaseImage> i in immagini)
                    {
                        list.Add(i.Value);
                    }
                    return list;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Each image is stored under its own idImmagine child. A repeated idImmagine overwrites
        /// that entry, while different ids accumulate.
        /// </summary>
        public void SetImmagineSecondaria(string uid, string idImmagine, string immagine)
        {
            ImmaginiSecondarie.Node(uid).Node(idImmagine).Put(JsonConvert.SerializeObject(new FirebaseImage(idImmagine,immagine)));
        }

        public void DeleteImmagineSecondaria(string uid, string idImmagine)
        {
            ImmaginiSecondarie.Node(uid).Node(idImmagine).Delete();
        }

        /// <summary>
        /// The Locale is marked by the presence of this node, which holds its own id wrapped in a
        /// FirebaseString; DeleteInEvidenza clears the mark.
        /// </summary>
        public void AddInEvidenza(string nazione, string localita, string idLocale)
        {
            InEvidenza.Node(nazione).Node(localita).Node(idLocale).Put(JsonConvert.SerializeObject(new FirebaseString(idLocale)));
        }

        public void DeleteInEvidenza(string nazione, string localita, string idLocale)
        {
            InEvidenza.Node(nazione).Node(localita).Node(idLocale).Delete();
        }

        /// <summary>
        /// Returns the id written by AddInEvidenza when the Locale is marked, otherwise null; read
        /// failures also give null.
        /// </summary>
        public string GetInEvidenza(string nazione, string localita, string idLocale)
        {
            try
            {
                FirebaseResponse response = InEvidenza.Node(nazione).Node(localita).Node(idLocale).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    string inEvidenza = JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent).Nome;
                    return inEvidenza;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// For each localita, collects the keys (Locale ids) under InEvidenza/{nazione}/{item.Nome}
        /// and ignores the stored values.
        /// </summary>
        public List<string> GetAllInEvidenza(string nazione, List<Localita> localita)
        {
            List<string> list = new List<string>();
            try
            {
                foreach (Localita item in localita)
                {
                    FirebaseResponse response = InEvidenza.Node(nazione).Node(item.Nome).Get();
                    if (response.Success)
                    {
                        Dictionary<string, FirebaseString> inEvidenza = new Dictionary<string, FirebaseString>();
                        // A parse failure leaves inEvidenza as the empty dictionary created above,
                        // so that localita adds nothing. A "null" body yields null and is skipped
                        // by the check below.
                        try
                        {
                            inEvidenza = JsonConvert.DeserializeObject<Dictionary<string, FirebaseString>>(response.JSONContent);
                        }
                        catch (Exception)
                        {
                        }
                        if (inEvidenza != null)
                        {
                            foreach (KeyValuePair<string, FirebaseString> i in inEvidenza)
                            {
                                list.Add(i.Key);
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
        /// Reads the whole InEvidenza/{nazione} subtree at once and flattens localita, then id,
        /// into one list of ids. Any parse failure returns an empty list.
        /// </summary>
        public List<string> GetAllInEvidenza(string nazione)
        {
            List<string> list = new List<string>();
            try
            {
                FirebaseResponse response = InEvidenza.Node(nazione).Get();
                if (response.Success)
                {
                    Dictionary<string, Dictionary<string,FirebaseString>> inEvidenzaAllLocalita = new Dictionary<string, Dictionary<string, FirebaseString>>();
                    try
                    {
                        inEvidenzaAllLocalita = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, FirebaseString>>>(response.JSONContent);
                    }
                    catch (Exception)
                    {
                        return list;
                    }
                    if (inEvidenzaAllLocalita == null)
                    {
                        return list;
                    }

                    foreach (KeyValuePair<string, Dictionary<string, FirebaseString>> x in inEvidenzaAllLocalita)
                    {
                        foreach (KeyValuePair<string, FirebaseString> i in x.Value)
                        {
                            list.Add(i.Key);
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
        /// Stores count as a plain JSON number under Popolari/{nazione}/{area}/{idLocale},
        /// replacing any earlier count for that Locale.
        /// </summary>
        public void AddPopolare(string nazione, string area, string idLocale, int count)
        {
            Popolari.Node(nazione).Node(area).Node(idLocale).Put(JsonConvert.SerializeObject(count));
        }

        /// <summary>
        /// Clears every count for the area in one delete.
        /// </summary>
        public void ResetPopolari(string nazione, string area)
        {
            Popolari.Node(nazione).Node(area).Delete();
        }

        /// <summary>
        /// Returns the ids under Popolari/{nazione}/{area} sorted by count, highest first, and
        /// drops the counts. For example, {a: 3, b: 7, c: 5} gives [b, c, a].
        /// </summary>
        public List<string> GetAllPopolari(string nazione, string area)
        {
            List<string> list = new List<string>();
            try
            {
                FirebaseResponse response = Popolari.Node(nazione).Node(area).Get();
                if (response.Success)
                {
                    Dictionary<string, int> popolari = new Dictionary<string, int>();
                    try
                    {
                        popolari = JsonConvert.DeserializeObject<Dictionary<string, int>>(response.JSONContent);
                    }
                    catch (Exception)
                    {
                    }
                    if (popolari != null)
                    {
                        foreach (KeyValuePair<string, int> i in popolari.OrderByDescending(x => x.Value))
                        {
                            list.Add(i.Key);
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
        /// Starts from the current UTC timestamp from DateTimeExtensions.GetTimestamp. An unset
        /// TimerPopolari gives 0, and a stored number is returned as is. A failed response or
        /// unparsable body leaves the current time. The Get call sits outside the try, so an
        /// exception from the request itself reaches the caller.
        /// </summary>
        public long GetTimerPopolari()
        {
            long timeStamp = DateTimeExtensions.GetTimestamp(DateTime.UtcNow);
            FirebaseResponse response = TimerPopolari.Get();
            if (response.Success)
            {
                try
                {
                    if (response.JSONContent == "null")
                    {
                        timeStamp = 0;
                    }
                    else
                    {

                        timeStamp = JsonConvert.DeserializeObject<long>(response.JSONContent);
                    }
                }
                catch (Exception)
                {
                }
            }
            return timeStamp;
        }

        /// <summary>
        /// Overwrites the single value that GetTimerPopolari later returns unchanged.
        /// </summary>
        public void SetTimerPopolari(long timestamp)
        {
            TimerPopolari.Put(JsonConvert.SerializeObject(timestamp));
        }

        /// <summary>
        /// Replaces the whole Pesi list in one Put, so entries missing from item are removed.
        /// </summary>
        public void UpdatePesi(List<FirebaseEnum> item)
        {
            string value = JsonConvert.SerializeObject(item);
            Pesi.Put(value);
        }

        /// <summary>
        /// Returns an empty list when Pesi is unset, because the "null" body deserializes to null
        /// and the ?? falls back. It also returns an empty list when the body cannot be parsed or
        /// the request fails.
        /// </summary>
        public List<FirebaseEnum> GetPesi()
        {
            List<FirebaseEnum> listPesi = new List<FirebaseEnum>();

            try
            {
                FirebaseResponse response = Pesi.Get();
                if (response.Success)
                {
                    try
                    {
                        listPesi = JsonConvert.DeserializeObject<List<FirebaseEnum>>(response.JSONContent) ?? listPesi;
                    }
                    catch (Exception)
                    {
                        return listPesi;
                    }
                }
            }
            catch (Exception)
            {
            }

            return listPesi;
        }


        /// <summary>
        /// Same pattern as GetImmagine: the FirebaseString's Nome under InstagramLocale/{uid}, or
        /// null when absent or on any failure.
        /// </summary>
        public string GetInstagramLocale(string uid)
        {
            try
            {
                FirebaseResponse response = InstagramLocale.Node(uid).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    string link = JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent).Nome;
                    return link;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Put overwrites any earlier link for uid.
        /// </summary>
        public void SetInstagramLocale(string uid, string link)
        {
            InstagramLocale.Node(uid).Put(JsonConvert.SerializeObject(new FirebaseString(link)));
        }

        public void DeleteInstagramLocale(string uid)
        {
            InstagramLocale.Node(uid).Delete();
        }


        /// <summary>
        /// The entry is keyed by idLocale under Preferiti/{idUtente}, so adding the same Locale
        /// twice keeps one entry; the value repeats idLocale inside a FirebaseString.
        /// </summary>
        public void AddPreferito(string idUtente, string idLocale)
        {
            string value = JsonConvert.SerializeObject(new FirebaseString(idLocale));
            Preferiti.Node(idUtente).Node(idLocale).Put(value);
        }

        public void RemovePreferito(string idUtente, string idLocale)
        {
            Preferiti.Node(idUtente).Node(idLocale).Delete();
        }

        /// <summary>
        /// Returns the idLocale values stored by AddPreferito for one user. An absent user node
        /// deserializes to null and yields an empty list, and parse or request failures do the
        /// same.
        /// </summary>
        public List<string> GetPreferiti(string idUtente)
        {
            List<string> preferiti = new List<string>();

            try
            {
                FirebaseResponse response = Preferiti.Node(idUtente).Get();

                if (response.Success)
                {
                    try
                    {
                        Dictionary<string, FirebaseString> temp = JsonConvert.DeserializeObject<Dictionary<string, FirebaseString>>(response.JSONContent);
                        if (temp != null)
                        {
                            foreach (KeyValuePair<string, FirebaseString> item in temp)
                            {
                                preferiti.Add(item.Value.Nome);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return preferiti;
                    }
                }
            }
            catch (Exception)
            {
            }
            return preferiti;
        }

        /// <summary>
        /// Flattens every user's entries into one list. A Locale added by several users appears
        /// once per user, so the count of each id equals how many users added it.
        /// </summary>
        public List<string> GetAllPreferiti()
        {
            List<string> preferiti = new List<string>();

            try
            {
                FirebaseResponse response = Preferiti.Get();

                if (response.Success)
                {
                    try
                    {
                        Dictionary<string, Dictionary<string,FirebaseString>> temp = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, FirebaseString>>>(response.JSONContent);
                        if (temp != null)
                        {
                            foreach (KeyValuePair<string, Dictionary<string, FirebaseString>> item in temp)
                            {
                                foreach (KeyValuePair<string, FirebaseString> item2 in item.Value)
                                {
                                    preferiti.Add(item2.Value.Nome);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return preferiti;
                    }
                }
            }
            catch (Exception)
            {
            }
            return preferiti;
        }


        /// <summary>
        /// Returns the uid stored by DisattivaLocale while the Locale is in Disattivi. It returns
        /// null when the Locale is not there or the read fails, so a failed read looks the same as
        /// an active Locale.
        /// </summary>
        public string GetDisattivo(string uid)
        {
            try
            {
                FirebaseResponse response = Disattivi.Node(uid).Get();
                if (response.Success)
                {
                    if (response.JSONContent == "null")
                    {
                        return null;
                    }
                    string isDisattvo = JsonConvert.DeserializeObject<FirebaseString>(response.JSONContent).Nome;
                    return isDisattvo;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A Locale stays in Disattivi while this node exists; AttivaLocale deletes the node.
        /// </summary>
        public void DisattivaLocale(string uid)
        {
            Disattivi.Node(uid).Put(JsonConvert.SerializeObject(new FirebaseString(uid)));
        }

        public void AttivaLocale(string uid)
        {
            Disattivi.Node(uid).Delete();
        }

        /// <summary>
        /// Removes nothing itself. It writes a ToDeleteLocale record, carrying the path parts and
        /// flags, under ToDeleteLocaleByAdmin or ToDeleteLocaleByUser keyed by id, so a second
        /// request for the same id replaces the first in that node.
        /// </summary>
        public void DeleteLocale(string id, string nazione, string localita, bool deleteStories, bool isAdmin,bool isRefused)
        {
            ToDeleteLocale locale = new ToDeleteLocale()
            {
                IdLocale = id,
                Nazione = nazione,
                Localita = localita,
                DeleteStories = deleteStories,
                IsRefused = isRefused
            };

            if (isAdmin)
            {
                ToDeleteLocaleByAdmin.Node(id).Put(JsonConvert.SerializeObject(locale));
            }
            else
            {
                ToDeleteLocaleByUser.Node(id).Put(JsonConvert.SerializeObject(locale));
            }

        }
    }
}
