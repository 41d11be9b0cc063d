/*
 * Coupon record for one customer and venue. It copies the venue's country, place, name and
 * Instagram, and holds the story id, discount text, meal type, timestamp and image.
 */
namespace DorteTec.Database.Model
{
    public class Coupon
    {
        public string IdCliente;
        public string IdLocale;
        public string IdStoria;
        public string NazioneLocale;
        public string LocalitaLocale;
        public string NomeLocale;
        public string InstagramLocale;
        public string IdPasto;
        public string Sconto;
        public TIPO_PASTO Pasto;
        public long Timestamp;
        public string Immagine;

        /// <summary>
        /// There is no parameter for IdPasto, so it stays null until it is assigned separately.
        /// </summary>
        public Coupon(string idCliente, string idLocale, string idStoria, string nazioneLocale, string localitaLocale,
            string nomeLocale, string instagramLocale, string sconto, TIPO_PASTO pasto, long timestamp, string immagine)
        {
            IdCliente = idCliente;
            IdLocale = idLocale;
            IdStoria = idStoria;
            NazioneLocale = nazioneLocale;
            LocalitaLocale = localitaLocale;
            NomeLocale = nomeLocale;
            InstagramLocale = instagramLocale;
            Sconto = sconto;
            Pasto = pasto;
            Timestamp = timestamp;
            Immagine = immagine;
        }
    }
}
