/*
 * Small helpers for doubles: turning a millisecond offset into a time today, formatting a discount
 * as a percentage, and clamping.
 */
using System;

namespace DorteTec.Utils.Extensions
{
    public static class DoubleExtensions
    {
        public static DateTime GetDateTime(this double timestamp)
        {
            var day = DateTime.Now;
            // The offset counts from today's local midnight, so 3600000 gives 01:00 today, and the
            // same value maps to a different date on another day.
            DateTime time = new DateTime(day.Year, day.Month, day.Day, 0, 0, 0);
            return time.AddMilliseconds(timestamp);
        }

        public static string StringifySconto(this double sconto)
        {
            return $"{sconto}%";
        }

        public static double Clamp(this double self, double min, double max)
        {
            // If min exceeds max, the result is always max.
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
