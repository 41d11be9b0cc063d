/*
 * Access record for one customer: a count, birth date, sex and the last access timestamp.
 */
namespace DorteTec.Database.Model
{
    public class ClienteAccessCounter
    {
        public string Id;
        public long Count;
        public string DataNascita;
        public string Sesso;
        public long LastAccessTimestamp;

        public ClienteAccessCounter(string id, long count, string dataNascita, string sesso, long lastAccessTimestamp)
        {
            Id = id;
            Count = count;
            DataNascita = dataNascita;
            Sesso = sesso;
            LastAccessTimestamp = lastAccessTimestamp;
        }

        /// <summary>
        /// Leaves the strings null and the numbers zero.
        /// </summary>
        public ClienteAccessCounter()
        {

        }
    }
}
