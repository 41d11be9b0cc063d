// Stand-in for Xamarin.Forms' markup extension syntax: parses "{Name positional, Key=Value, Key={Nested ...}}".
using System.Collections.Generic;
using System.Text;

namespace Xamarin.Forms.Xaml
{
    internal sealed class Markup
    {
        public string Name;
        public readonly List<object> Positional = new List<object>();          // string or Markup
        public readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

        public static bool IsMarkup(string text) => text != null && text.StartsWith("{") && !text.StartsWith("{}");

        public static Markup Parse(string text)
        {
            int pos = 0;
            var markup = Parse(text, ref pos);
            return markup;
        }

        static Markup Parse(string s, ref int pos)
        {
            if (s[pos] != '{') throw new XamlParseException($"Markup extension expected at \"{s}\"");
            pos++;
            SkipSpaces(s, ref pos);
            var markup = new Markup();
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',') pos++;
            markup.Name = s.Substring(start, pos - start);
            while (true)
            {
                SkipSpaces(s, ref pos);
                if (pos >= s.Length) throw new XamlParseException($"Unterminated markup extension \"{s}\"");
                if (s[pos] == '}') { pos++; return markup; }
                if (s[pos] == ',') { pos++; continue; }
                if (s[pos] == '{' && !(pos + 1 < s.Length && s[pos + 1] == '}')) { markup.Positional.Add(Parse(s, ref pos)); continue; }
                var token = ReadValue(s, ref pos, true);
                SkipSpaces(s, ref pos);
                if (pos < s.Length && s[pos] == '=')
                {
                    pos++;
                    SkipSpaces(s, ref pos);
                    object value = s[pos] == '{' && !(pos + 1 < s.Length && s[pos + 1] == '}') ? Parse(s, ref pos) : (object)ReadValue(s, ref pos, false);
                    markup.Named.Add(new KeyValuePair<string, object>(token.Trim(), value));
                }
                else markup.Positional.Add(token.Trim());
            }
        }

        // A plain or 'quoted' value, up to a top-level ',' or '}' (or '=' for keys).
        static string ReadValue(string s, ref int pos, bool stopAtEquals)
        {
            var sb = new StringBuilder();
            if (pos < s.Length && (s[pos] == '\'' || s[pos] == '"'))
            {
                char quote = s[pos++];
                while (pos < s.Length && s[pos] != quote)
                {
                    if (s[pos] == '\\' && pos + 1 < s.Length) pos++;
                    sb.Append(s[pos++]);
                }
                pos++;
                return sb.ToString();
            }
            int depth = 0;
            while (pos < s.Length)
            {
                char c = s[pos];
                if (depth == 0 && (c == ',' || c == '}' || (stopAtEquals && c == '='))) break;
                if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == '\\' && pos + 1 < s.Length) c = s[++pos];
                sb.Append(c);
                pos++;
            }
            var text = sb.ToString().Trim();
            return text.StartsWith("{}") ? text.Substring(2) : text;
        }

        static void SkipSpaces(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }
    }
}
