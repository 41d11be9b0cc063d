/*
 * Field-only slot record. PostiOccupati maps string keys to int counts beside PostiTotali, and
 * nothing here keeps the two consistent.
 */
using System.Collections.Generic;

namespace DorteTec.Database.Model.Prenotazioni
{
    public class SlotPrenotazione    
    {
        public string IdInfoSlotPrenotazione;   
        public string IdLocale;                 
        public string IdSlotPrenotazione;       
        public long TimestampInizio;            
        public long TimestampFine;              
        public int PostiTotali;                 
        public Dictionary<string, int> PostiOccupati; 
    }
}
