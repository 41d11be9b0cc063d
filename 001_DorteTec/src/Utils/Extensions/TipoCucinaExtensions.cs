/*
 * Turns a cuisine enum name into display text.
 */
using System.Text.RegularExpressions;
using DorteTec.Database.Model;

namespace DorteTec.Utils.Extensions
{
    public static class TipoCucinaExtensions
    {
        public static string Stringify(this TIPO_CUCINA tipoCucina)
        {
            // Inserts a space before each uppercase letter that follows a lowercase one, then
            // lowercases all but the first character. For example, PiattiTipiciLocali becomes
            // "Piatti tipici locali" and CoffeeBar becomes "Coffee bar".
            var words = Regex.Replace(tipoCucina.ToString(), "(?<=[a-z])([A-Z])", " $1");
            return words.Substring(0, 1) + words.Substring(1).ToLowerInvariant();
        }
    }
}
