/*
 * Field-only record. TimestampInizio and TimestampFine are double, while FirstSlotTimestampInizio,
 * FirstSlotTimestampFine and ExpirationTimestamp are long, so copying between them needs explicit
 * conversion.
 */
namespace DorteTec.Database.Model.Prenotazioni
{
    public class InfoSlotPrenotazione
    {
        public string IdInfoSlotPrenotazione;   
        public string IdLocale;                 
        public string NazioneLocale; 
        public string LocalitaLocale;
        public double TimestampInizio;            
        public double TimestampFine;              
        public long FirstSlotTimestampInizio;
        public long FirstSlotTimestampFine;
        public long ExpirationTimestamp;        
        public GIORNO Giorno;
        public int PostiTotali;
    }
}
