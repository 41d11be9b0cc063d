/*
 * Decides whether the running build may be used by comparing its built-in build number with the
 * minimum stored in the database for this app and platform. The result is Ok, Outdated, or
 * NetworkError when the stored versions cannot be read.
 */
using System;
using DorteTec.Enums;
using DorteTec.Models;
using Xamarin.Forms;
using FR = DorteTec.Database.Firebase;

namespace DorteTec.Services
{
    public static class Version
    {
        /// <summary>
        /// Build numbers compiled into this app; each is compared against the matching stored
        /// minimum.
        /// </summary>
        public static long ClienteAndroid = 1;
        public static long ClienteIos = 1;
        public static long RistoratoreAndroid = 1;
        public static long RistoratoreIos = 1;

        public static AppVersionCheckResult CheckVersion()
        {
            try
            {
                var versioni = DorteTecModel.Instance.DBVersione.GetVersioni();
                // All four stored minimums are needed, so a shorter list is treated as a failed
                // read rather than an outdated app.
                if (versioni.Count < 4)
                {
                    return AppVersionCheckResult.NetworkError;
                }

                bool result = false;
                switch (DorteTecModel.Instance.AppVersion)
                {
                    case DorteTec.Enums.AppVersion.Cliente:
                        // Any platform other than "Android" uses the iOS minimum.
                        if (Device.RuntimePlatform == "Android")
                        {
                            // With ClienteAndroid 1 and a stored minimum of 2 the result is false,
                            // giving Outdated; a minimum of 1 or lower gives Ok.
                            result = ClienteAndroid >= versioni[FR.DBVersione.CLIENTEANDROID];
                        }
                        else
                        {
                            result = ClienteIos >= versioni[FR.DBVersione.CLIENTEIOS];
                        }

                        break;
                    case DorteTec.Enums.AppVersion.Manager:
                        if (Device.RuntimePlatform == "Android")
                        {
                            result = RistoratoreAndroid >= versioni[FR.DBVersione.RISTORATOREANDROID];
                        }
                        else
                        {
                            result = RistoratoreIos >= versioni[FR.DBVersione.RISTORATOREIOS];
                        }
                        break;
                        // App versions other than Cliente and Manager are never reported outdated.
                        default:
                        result = true;
                        break;
                }

                if (result)
                {
                    return AppVersionCheckResult.Ok;
                }
                else
                {
                    return AppVersionCheckResult.Outdated;
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing key in the stored versions, is reported as a
                // network error.
                return AppVersionCheckResult.NetworkError;
            }
        }
    }
}
