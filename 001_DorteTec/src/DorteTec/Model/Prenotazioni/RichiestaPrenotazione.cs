/*
 * Field-only record. TimestampOrario is a double while TimestampData is a long, so combining or
 * copying them into long fields needs an explicit conversion.
 */
namespace DorteTec.Database.Model.Prenotazioni
{
    public class RichiestaPrenotazione
    {
        public string IdInfoSlotPrenotazione;   
        public string IdSlotPrenotazione;       
        public string IdRichiestaPrenotazione;  
        public string IdLocale;                 
        public string IdUtente;                 
        public string NomeUtente;
        public string NomeLocale;
        public string Telefono;
        public double TimestampOrario;            
        public long TimestampData;              
        public int Posti;
    }
}
