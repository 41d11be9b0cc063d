/*
 * A flat record of one story, with its venue id, user id and timestamp.
 */
namespace DorteTec.Models.Excel
{
    public class StorieExcel
    {
        public string IdStoria { get; set; }
        public string IdLocale { get; set; }
        public string IdUtente { get; set; }
        public long Timestamp { get; set; }
    }
}
