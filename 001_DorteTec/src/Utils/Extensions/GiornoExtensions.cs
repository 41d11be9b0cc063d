/*
 * Converts GIORNO values to and from Italian display names. It also converts them to
 * System.DayOfWeek numbers and English names, which line up with what DateTimeExtensions.GetGiorno
 * and GetDates expect.
 */
using DorteTec.Database.Model;

namespace DorteTec.Utils.Extensions
{
    public static class GiornoExtensions
    {
        /// <summary>
        /// Unlisted values fall back to the member name, so Undefined becomes "Undefined".
        /// </summary>
        public static string Stringify(this GIORNO giorno)
        {
            switch (giorno)
            {
                case GIORNO.Tutti:
                    return "Tutti i giorni";
                case GIORNO.Lun:
                    return "Lunedì";
                case GIORNO.Mar:
                    return "Martedì";
                case GIORNO.Mer:
                    return "Mercoledì";
                case GIORNO.Gio:
                    return "Giovedì";
                case GIORNO.Ven:
                    return "Venerdì";
                case GIORNO.Sab:
                    return "Sabato";
                case GIORNO.Dom:
                    return "Domenica";
                default:
                    return giorno.ToString();
            }
        }

        /// <summary>
        /// This is the exact inverse of Stringify for its eight labels. Matching is case-sensitive
        /// and needs the accented "ì", so any other text, including "Undefined", gives
        /// GIORNO.Undefined.
        /// </summary>
        public static GIORNO ToGiorno(this string giorno)
        {
            switch (giorno)
            {
                case "Tutti i giorni":
                    return GIORNO.Tutti;
                case "Lunedì":
                    return GIORNO.Lun;
                case "Martedì":
                    return GIORNO.Mar;
                case "Mercoledì":
                    return GIORNO.Mer;
                case "Giovedì":
                    return GIORNO.Gio;
                case "Venerdì":
                    return GIORNO.Ven;
                case "Sabato":
                    return GIORNO.Sab;
                case "Domenica":
                    return GIORNO.Dom;
                default:
                    return GIORNO.Undefined;
            }
        }

        public static int GetDayOfWeekAsInt(this GIORNO giorno)
        {
            // The numbers follow System.DayOfWeek, with Sunday as 0 and Saturday as 6, and
            // GetDates compares them with DayOfWeek. Tutti and Undefined also return 0, which
            // cannot be told apart from Dom.
            switch (giorno)
            {
                case GIORNO.Lun:
                    return 1;
                case GIORNO.Mar:
                    return 2;
                case GIORNO.Mer:
                    return 3;
                case GIORNO.Gio:
                    return 4;
                case GIORNO.Ven:
                    return 5;
                case GIORNO.Sab:
                    return 6;
                case GIORNO.Dom:
                    return 0;
                default:
                    return 0;
            }
        }

        public static string GetDayOfWeekAsString(this GIORNO giorno)
        {
            // These strings equal DayOfWeek.ToString output, the same text GetGiorno switches on.
            // Tutti and Undefined give an empty string.
            switch (giorno)
            {
                case GIORNO.Lun:
                    return "Monday";
                case GIORNO.Mar:
                    return "Tuesday";
                case GIORNO.Mer:
                    return "Wednesday";
                case GIORNO.Gio:
                    return "Thursday";
                case GIORNO.Ven:
                    return "Friday";
                case GIORNO.Sab:
                    return "Saturday";
                case GIORNO.Dom:
                    return "Sunday";
                default:
                    return "";
            }
        }
    }
}
