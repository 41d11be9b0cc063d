/*
 * A count for one venue and user pair, set by the constructor.
 */
namespace DorteTec.Database.Model
{
    public class VisualizzazioneLocale
    {
        public string IdLocale { get; set; }
        public string IdUtente { get; set; }
        public int Count { get; set; }

        public VisualizzazioneLocale(string idLocale, string idUtente, int count)
        {
            IdLocale = idLocale;
            IdUtente = idUtente;
            Count = count;
        }
    }
}
