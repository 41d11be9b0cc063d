/*
 * Field-only record with the same id chain as RichiestaPrenotazione plus its own IdPrenotazione,
 * locale place fields and two enum states. Its timestamps are long, whereas
 * RichiestaPrenotazione's TimestampOrario is double, so converting between them needs an explicit
 * cast.
 */
namespace DorteTec.Database.Model.Prenotazioni
{
    public class Prenotazione
    {
        public string IdInfoSlotPrenotazione;   
        public string IdSlotPrenotazione;       
        public string IdRichiestaPrenotazione;  
        public string IdPrenotazione;           
        public string IdUtente;                 
        public string NomeUtente;
        public string NomeLocale;
        public string Telefono;
        public string IdLocale;
        public string NazioneLocale; 
        public string LocalitaLocale;
        public long TimestampInizio;            
        public long TimestampFine;              
        public int Posti;
        public STATO_PRENOTAZIONE Stato;
        public STATO_TIMER_PRENOTAZIONE StatoTimer;
    }
}
