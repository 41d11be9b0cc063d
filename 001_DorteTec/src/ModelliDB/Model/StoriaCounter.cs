/*
 * Records one story with its venue, user, meal type, day and timestamp. It also copies the
 * discount in the same three forms Pasto uses (percentage, alternative option and text), so the
 * values stay fixed even if the meal's offer changes later.
 */
namespace DorteTec.Database.Model
{
    public class StoriaCounter
    {
        public string IDStoria;
        public string IDLocale;
        public string IDUtente;
        public TIPO_PASTO TipoPasto;
        public GIORNO Giorno;
        public long Timestamp;
        public double ScontoPercentuale;
        public SCONTO_ALTERNATIVO ScontoAlternativo;
        public string ScontoTestuale;

        public StoriaCounter(string idStoria, string idLocale, string idUtente, TIPO_PASTO tipoPasto, GIORNO giorno, long timeStamp,
            double scontoPercentuale, SCONTO_ALTERNATIVO scontoAlternativo, string scontoTestuale)
        {
            IDStoria = idStoria;
            IDLocale = idLocale;
            IDUtente = idUtente;
            TipoPasto = tipoPasto;
            Giorno = giorno;
            Timestamp = timeStamp;
            ScontoPercentuale = scontoPercentuale;
            ScontoAlternativo = scontoAlternativo;
            ScontoTestuale = scontoTestuale;
        }
    }
}
