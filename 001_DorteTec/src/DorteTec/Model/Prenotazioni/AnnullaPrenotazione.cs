/*
 * Field-only record carrying the chain of identifiers (info slot, slot, request, booking) plus the
 * user, the locale and an IsRistoratore flag.
 */
namespace DorteTec.Database.Model.Prenotazioni
{
    public class AnnullaPrenotazione
    {
        public string IdInfoSlotPrenotazione;   
        public string IdSlotPrenotazione;       
        public string IdRichiestaPrenotazione;  
        public string IdPrenotazione;
        public string IdUtente;
        public string IdLocale;
        public bool IsRistoratore;
    }
}
