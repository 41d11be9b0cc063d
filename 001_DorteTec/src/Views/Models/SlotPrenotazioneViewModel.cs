/*
 * Bindable state for one booking slot: the IDs that link the slot, its info record and its venue;
 * start and end times, each kept as display text and as a timestamp; and seat counts. Every setter
 * goes through BaseViewModel.SetProperty.
 */
namespace DorteTec.Views.Models
{
    public class SlotPrenotazioneViewModel : BaseViewModel
    {
        private string idInfoSlotPrenotazione;
        public string IdInfoSlotPrenotazione
        {
            get => idInfoSlotPrenotazione;
            set => SetProperty(ref idInfoSlotPrenotazione, value);
        }

        private string idSlotPrenotazione;
        public string IdSlotPrenotazione
        {
            get => idSlotPrenotazione;
            set => SetProperty(ref idSlotPrenotazione, value);
        }

        private string idLocale;
        public string IdLocale
        {
            get => idLocale;
            set => SetProperty(ref idLocale, value);
        }

        /// <summary>
        /// OrarioInizio and TimestampInizio are separate properties, and nothing here derives one
        /// from the other. Callers must keep them consistent, and the same applies to OrarioFine
        /// and TimestampFine.
        /// </summary>
        private string orarioInizio;
        public string OrarioInizio
        {
            get => orarioInizio;
            set => SetProperty(ref orarioInizio, value);
        }

        private long timestampInizio;
        public long TimestampInizio
        {
            get => timestampInizio;
            set => SetProperty(ref timestampInizio, value);
        }

        private string orarioFine;
        public string OrarioFine
        {
            get => orarioFine;
            set => SetProperty(ref orarioFine, value);
        }

        private long timestampFine;
        public long TimestampFine
        {
            get => timestampFine;
            set => SetProperty(ref timestampFine, value);
        }


        /// <summary>
        /// PostiOccupati, PostiTotali and PostiDisponibili are set independently. Available seats
        /// are not computed from the other two here, so whoever fills the slot must set all three.
        /// </summary>
        private int postiOccupati;
        public int PostiOccupati
        {
            get => postiOccupati; 
            set => SetProperty(ref postiOccupati, value);
        }

        private int postiTotali;
        public int PostiTotali
        {
            get => postiTotali;
            set => SetProperty(ref postiTotali, value);
        }

        private int postiDisponibili;
        public int PostiDisponibili
        {
            get => postiDisponibili;
            set => SetProperty(ref postiDisponibili, value);
        }



        /// <summary>
        /// Properties start at their defaults, null for strings and 0 for numbers, until they are
        /// assigned.
        /// </summary>
        public SlotPrenotazioneViewModel()
        {

        }
        

    }
}
