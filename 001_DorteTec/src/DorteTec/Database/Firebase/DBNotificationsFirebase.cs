/*
 * Stores one FCM token string per user in the Firebase Realtime Database, each wrapped in a
 * FirebaseString. Tokens sit under separate Ristoratore and Cliente branches of FCMToken, chosen
 * by the isRistoratore flag.
 */
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using System;

namespace DorteTec.Database.Firebase
{
    public class DBNotificationsFirebase
    {
        #region Constants for Firebase fields
        public static string FCMTOKEN = "FCMToken";
        public static string CLIENTE = "Cliente";
        public static string RISTORATORE = "Ristoratore";
        #endregion
        #region Public/UI properties

        public FirebaseDB FCMToken { get; set; }

        #endregion

        public DBNotificationsFirebase(FirebaseDB db)
        {
            FirebaseDB node = db;
            FCMToken = node.Node(FCMTOKEN);
        }

        /// <summary>
        /// Returns an empty string rather than null on every failure. An unset token deserializes
        /// to null, so reading Nome throws and the inner catch returns "". A failed request or
        /// another exception falls through to the final return.
        /// </summary>
        public string GetFCMToken(string userId, bool isRistoratore)
        {
            try
            {
                FirebaseResponse response;
                if (isRistoratore)
                {
                    response = FCMToken.Node(RISTORATORE).Node(userId).Get();
                }
                else
                {
                    response = FCMToken.Node(CLIENTE).Node(userId).Get();
                }

                if (response.Success)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<Model.FirebaseString>(response.JSONContent).Nome;
                    }
                    catch (Exception)
                    {
                        return "";
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";

        }

        /// <summary>
        /// Put replaces the user's previous token in the chosen branch; an entry for the same
        /// userId in the other branch is left untouched.
        /// </summary>
        public void UpdateFCMToken(string userId, string token, bool isRistoratore)
        {
            if (isRistoratore)
            {
                FCMToken.Node(RISTORATORE).Node(userId).Put(JsonConvert.SerializeObject(new Model.FirebaseString(token)));
            }
            else
            {
                FCMToken.Node(CLIENTE).Node(userId).Put(JsonConvert.SerializeObject(new Model.FirebaseString(token)));
            }
        }
    }
}
