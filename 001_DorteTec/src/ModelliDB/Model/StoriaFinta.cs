/*
 * A venue id with a timestamp, both set by the constructor.
 */
namespace DorteTec.Database.Model
{
    public class StoriaFinta
    {
        public string IDLocale;
        public long Timestamp;

        public StoriaFinta(string idLocale, long timestamp)
        {
            IDLocale = idLocale;
            Timestamp = timestamp;
        }
    }
}
