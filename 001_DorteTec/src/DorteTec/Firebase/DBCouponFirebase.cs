/*
 * Reads a user's coupons from the Coupon2 child of the given database. The constructor fixes that
 * node once. GetAllFromUser fetches Coupon2/userId, deserializes it as a string-keyed map and
 * returns only the values. It returns null for a failed request or any exception, and an empty
 * list when nothing is stored.
 */
using System;
using FirebaseNet.Database.Firebase;
using Newtonsoft.Json;
using DorteTec.Database.Model;

namespace DorteTec.Database.Firebase
{
    public class DBCouponFirebase
    {
        private static string COUPON = "Coupon2";

        public FirebaseDB Coupon { get; set; }

        public DBCouponFirebase(FirebaseDB db)
        {
            Coupon = db.Node(COUPON);
        }

        public System.Collections.Generic.List<Coupon> GetAllFromUser(string userId)
        {
            try
            {
                FirebaseResponse response = Coupon.Node(userId).Get();
                if (response.Success)
                {
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, Coupon>>(response.JSONContent);
                    var list = new System.Collections.Generic.List<Coupon>();
                    if (dict == null)
                        return list;
                    foreach (var item in dict)
                        list.Add(item.Value);
                    return list;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
