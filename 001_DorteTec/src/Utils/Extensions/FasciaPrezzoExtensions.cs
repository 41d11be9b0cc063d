/*
 * Maps each FASCIA_PREZZO level to an Italian label with one to three euro signs. Any value not
 * listed returns an empty string.
 */
using DorteTec.Database.Model;

namespace DorteTec.Utils.Extensions
{
    public static class FasciaPrezzoExtensions
    {
        public static string GetFasciaAsString(this FASCIA_PREZZO fascia)
        {
            switch (fascia)
            {
                case FASCIA_PREZZO.Economica: return "Economica (€)";
                case FASCIA_PREZZO.Media: return "Media (€€)";
                case FASCIA_PREZZO.Alta: return "Alta (€€€)";
            }
            return "";
        }

    }
}
