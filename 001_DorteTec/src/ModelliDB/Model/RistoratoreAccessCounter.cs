/*
 * Access record for one restaurant owner: a count and the last access timestamp. The empty
 * constructor leaves all of them null or zero.
 */
namespace DorteTec.Database.Model
{
    public class RistoratoreAccessCounter
    {
        public string Id;
        public long Count;
        public long LastAccessTimestamp;

        public RistoratoreAccessCounter(string id, long count, long lastAccessTimestamp)
        {
            Id = id;
            Count = count;
            LastAccessTimestamp = lastAccessTimestamp;
        }

        public RistoratoreAccessCounter()
        {

        }
    }
}
