/*
 * A flat record with no constructor that joins story, venue and user details. It carries the
 * discount in three typed forms plus ScontoAsString, and every field starts null or zero.
 */
namespace DorteTec.Database.Model
{
    public class StoriaLoader
    {
        public string IDUtente;
        public string IDLocale;
        public string IDStoria;

        public string NazioneLocale;
        public string LocalitaLocale;
        public string NomeLocale;
        public string InstagramLocale;
        public string IdPasto;

        public double ScontoPercentuale;
        public SCONTO_ALTERNATIVO ScontoAlternativo;
        public string ScontoTestuale;

        public string ScontoAsString;

        public string NomeUtente;
        public TIPO_PASTO TipoPasto;
        public long Timestamp;
        public string Immagine;
        public GIORNO Giorno;
    }
}
