/*
 * Restaurant owner record: account email, venue name, address, country, area, coordinates, VAT
 * number and phone.
 */
namespace DorteTec.Database.Models
{
    public class Ristoratore
    {
        public static string RISTORATORE_CHILD = "Ristoratore";

        public string Id;
        public string Email;
        public string Localita;
        public string Area;
        public string Nazione;
        public double Latitudine;
        public double Longitudine;
        public string Indirizzo;
        public string PartitaIVA;
        public string NomeLocale;
        public string Telefono;

        public Ristoratore()
        {

        }

        /// <summary>
        /// Latitudine and Longitudine are not parameters, so they stay 0 until assigned.
        /// </summary>
        public Ristoratore(string id, string email, string localita, string nazione, string area, string indirizzo, string partitaIva, string nomeLocale, string telefono)
        {
            Id = id;
            Email = email;
            Localita = localita;
            Nazione = nazione;
            Area = area;
            Indirizzo = indirizzo;
            PartitaIVA = partitaIva;
            NomeLocale = nomeLocale;
            Telefono = telefono;
        }
    }
}
