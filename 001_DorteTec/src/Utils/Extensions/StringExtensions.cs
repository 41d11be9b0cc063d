/*
 * String helpers used across the app: title casing, splitting stored addresses on " --- ", looking
 * up places in the model singleton, and building a venue's share link. The login helpers store a
 * uid in the model, load the matching user record, and return whether one was found.
 */
using System;
using System.Globalization;
using System.Linq;
using DorteTec.Database.Model;
using DorteTec.Models;

namespace DorteTec.Utils.Extensions
{
    public static class StringExtensions
    {
        const string ADDRESS_SEPARATOR = " --- ";

        public static string ToTitleCase(this string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return text;
            // Uses Italian culture rules whatever the device language, and trims first. A null or
            // blank input is returned unchanged.
            return new CultureInfo("it-IT").TextInfo.ToTitleCase(text.Trim());
        }

        public static string Encrypt(this string text, string key)
        {
            return Crypto.Encrypt(text, key);
        }

        public static Localita GetLocalita(this string nome)
        {
            // The name match is exact and case-sensitive, and the result is null when no locality
            // matches.
            return DorteTecModel.Instance.AllLocalita.Find(x => x.Nome == nome);
        }

        /// <summary>
        /// Addresses are stored as "street --- CAP".
        /// </summary>
        public static string GetIndirizzoForView(this string indirizzo)
        {
            if (indirizzo == null) return "";
            // For "A --- B" this returns "A" and GetCAP returns "B". Without the separator, the
            // whole string is the street and the CAP is empty.
            int i = indirizzo.IndexOf(ADDRESS_SEPARATOR);
            return i < 0 ? indirizzo : indirizzo.Substring(0, i);
        }

        public static string GetCAP(this string indirizzo)
        {
            if (indirizzo == null) return "";
            int i = indirizzo.IndexOf(ADDRESS_SEPARATOR);
            return i < 0 ? "" : indirizzo.Substring(i + ADDRESS_SEPARATOR.Length);
        }

        public static string GetIndirizzoForLocation(this string indirizzo)
        {
            // Joins the two parts with a space and trims, so a missing CAP leaves no trailing
            // space, and null gives "".
            return (indirizzo.GetIndirizzoForView() + " " + indirizzo.GetCAP()).Trim();
        }

        /// <summary>
        /// Capoluogo of an area (Capoluoghi), as a Localita with its coordinates; null when the area has none.
        /// </summary>
        public static Localita GetCapoluogoArea(this string area)
        {
            // Prefers a locality with that name in the same area, then any locality with that
            // name.
            var capoluogo = DorteTecModel.Instance.AllCapoluoghi?.Find(x => x.Area == area);
            if (capoluogo == null) return null;
            var localita = DorteTecModel.Instance.AllLocalita;
            return localita.FirstOrDefault(x => x.Nome == capoluogo.Localita && x.Area == area)
                ?? localita.FirstOrDefault(x => x.Nome == capoluogo.Localita);
        }

        /// <summary>
        /// Link to a venue, read back by App.OnAppLinkRequestReceived (N, L and ID inside the encoded link).
        /// </summary>
        public static string GetDynamicLink(this string nazione, string localita, string idLocale)
        {
            return $"https://dortetec.page.link/?link=https://www.dortetec.it/?N%3D{EscapeLinkValue(nazione)}%26L%3D{EscapeLinkValue(localita)}%26ID%3D{EscapeLinkValue(idLocale)}&apn=com.dortetec";
        }

        /// <summary>
        /// Escapes a value for the inner query, which sits already encoded inside the link parameter.
        /// </summary>
        private static string EscapeLinkValue(string value)
        {
            // Escaping twice turns a space into %2520: first to %20, then the % to %25.
            return Uri.EscapeDataString(Uri.EscapeDataString(value ?? ""));
        }

        public static bool LoginCliente(this string uid)
        {
            var model = DorteTecModel.Instance;
            model.Uid = uid;
            // K is cleared here and for managers, but the administrator login leaves it as it is.
            model.K = "";
            // Uid is stored even when the lookup finds no customer, and then the result is false.
            model.DBUtenti.CurrentCliente = model.DBUtenti.GetCliente(uid);
            return model.DBUtenti.CurrentCliente != null;
        }

        public static bool LoginRistoratore(this string uid)
        {
            var model = DorteTecModel.Instance;
            model.Uid = uid;
            model.K = "";
            model.DBUtenti.CurrentRistoratore = model.DBUtenti.GetRistoratore(uid);
            return model.DBUtenti.CurrentRistoratore != null;
        }

        public static bool LoginAmministratore(this string uid)
        {
            var model = DorteTecModel.Instance;
            model.Uid = uid;
            model.DBUtenti.CurrentAmministratore = model.DBUtenti.GetAmministratore(uid);
            return model.DBUtenti.CurrentAmministratore != null;
        }
    }
}
