/*
 * A venue id and place, with two flags; it has no constructor.
 */
namespace DorteTec.Database.Model
{
    public class ToDeleteLocale
    {
        public string IdLocale;
        public string Nazione;
        public string Localita;
        public bool DeleteStories;
        public bool IsRefused;
    }
}
