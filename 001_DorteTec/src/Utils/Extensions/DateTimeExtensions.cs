/*
 * Converts and formats DateTime values for the app. It builds millisecond offsets from a fixed
 * 2020-01-01 origin, maps weekdays to and from GIORNO, and shows times as Italian text in the
 * device's local time zone. It also parses day, month and year strings, and lists every date in a
 * month that falls on a given weekday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using DorteTec.Database.Model;

namespace DorteTec.Utils.Extensions
{
    public static class DateTimeExtensions
    {
        public static long GetTimestamp(this DateTime time)
        {
            // The elapsed milliseconds go through a string, and the text after a '.' or ','
            // decimal separator is cut off. For example, 1.5 days after the origin gives
            // 129600000. Dates before 2020 give negative values.
            var millis = time.Subtract(new DateTime(2020, 1, 1, 0, 0, 0)).TotalMilliseconds.ToString();
            if (millis.Contains("."))
                return long.Parse(millis.Split('.')[0]);
            if (millis.Contains(","))
                return long.Parse(millis.Split(',')[0]);
            return long.Parse(millis);
        }

        public static GIORNO GetGiorno(this DateTime time)
        {
            // DayOfWeek names are fixed English enum names, so this matching does not depend on
            // culture.
            switch (time.DayOfWeek.ToString())
            {
                case "Monday":
                    return GIORNO.Lun;
                case "Tuesday":
                    return GIORNO.Mar;
                case "Wednesday":
                    return GIORNO.Mer;
                case "Thursday":
                    return GIORNO.Gio;
                case "Friday":
                    return GIORNO.Ven;
                case "Saturday":
                    return GIORNO.Sab;
                case "Sunday":
                    return GIORNO.Dom;
                default:
                    return GIORNO.Undefined;
            }
        }

        public static string Localize(this DateTime time)
        {
            // The input is always treated as UTC, whatever its Kind, before it is converted to
            // device local time.
            DateTime Time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
            Time = Time.ToLocalTime();
            return Time.ToString("dd/MM/yyyy HH:mm");
        }

        public static string GetOrario(this DateTime time, bool localize = true)
        {
            if (localize)
            {
                DateTime Time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                Time = Time.ToLocalTime();
                return Time.ToString("HH:mm");
            }
            // With localize false, the value is formatted exactly as passed, with no time-zone
            // shift.
            return time.ToString("HH:mm");
        }

        public static string LocalizeAndBeautify(this DateTime time, bool showYear = false)
        {
            DateTime now = DateTime.UtcNow;
            DateTime Time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
            Time = Time.ToLocalTime();
            string day = Time.Day + "";
            string month = "";
            switch (Time.Month)
            {
                case 1: month = "Gennaio";break;
                case 2: month = "Febbraio"; break;
                case 3: month = "Marzo"; break;
                case 4: month = "Aprile"; break;
                case 5: month = "Maggio"; break;
                case 6: month = "Giugno"; break;
                case 7: month = "Luglio"; break;
                case 8: month = "Agosto"; break;
                case 9: month = "Settembre"; break;
                case 10: month = "Ottobre"; break;
                case 11: month = "Novembre"; break;
                case 12: month = "Dicembre"; break;
                default: month = ""; break;
            }
            string year = "";
            // The year is added only when it is earlier than the current UTC year, or when
            // showYear is set. Without it, the text ends with a space, as in "5 Marzo ".
            if (now.Year > Time.Year | showYear) year = Time.Year + "";
            return day + " " + month + " " + year;
        }

        public static DateTime Parse(string giorno, string mese, string anno, bool isBirth)
        {
            string dataString = giorno + "/" + mese + "/" + anno;
            // The '/' in both formats stands for the current culture's date separator. Either day
            // and month with two digits or with one digit are accepted.
            if (DateTime.TryParseExact(dataString, new string[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dataOut))
            {
                // A future date is rejected only for births. It gets the same 2020-01-01 fallback
                // as an unparseable input, so callers cannot tell the two cases apart.
                if (dataOut > DateTime.UtcNow & isBirth)
                {
                    return new DateTime(2020, 1, 1, 0, 0, 0);
                }
                else
                {
                    return dataOut;
                }
            }
            else
            {
                return new DateTime(2020, 1, 1, 0, 0, 0);
            }
        }

        public static List<DateTime> GetDates(this DateTime start, GIORNO giorno)
        {
            // Tutti and Undefined map to 0, so for them this returns the month's Sundays.
            int dayOfWeek = giorno.GetDayOfWeekAsInt();
            // Keeps each day of start's month whose DayOfWeek number equals the target. For Lun
            // (1) in a month that begins on a Monday, the result is days 1, 8, 15, 22 and 29.
            return
                            Enumerable.Range(1, DateTime.DaysInMonth(start.Year, start.Month)).ToList()
                                .Where(d => ((int)(new DateTime(start.Year, start.Month, d)).DayOfWeek).Equals(dayOfWeek)).ToList()
                            .Select(d => new DateTime(start.Year, start.Month, d)).ToList();
        }
    }
}
