/*
 * Converts millisecond counts measured from midnight of 1 January 2020 into dates and time-of-day
 * strings.
 */
using System;

namespace DorteTec.Utils.Extensions
{
    public static class LongExtensions
    {
        public static DateTime GetDateTime(this long timestamp)
        {
            return new DateTime(2020, 1, 1).AddMilliseconds(timestamp);
        }

        /// <summary>
        /// Drops the date part: 3,723,000 ms gives "01:02:03".
        /// </summary>
        public static string GetOrario(this long timestamp)
        {
            DateTime data = timestamp.GetDateTime();
            TimeSpan time = new TimeSpan(data.Hour, data.Minute, data.Second);
            return time.ToString();
        }
    }
}
