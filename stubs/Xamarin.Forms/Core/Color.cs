// Stand-in for Xamarin.Forms' Color: an RGBA value (0..1 doubles) parsed from hex strings or the named colors.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        readonly bool _isDefault;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _isDefault = false;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }

        Color(bool isDefault) { R = G = B = A = -1; _isDefault = isDefault; }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => _isDefault;

        public static Color Default => new Color(true);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        /// <summary>
        /// This stub has static fields for these five colors only. Xamarin.Forms declares a static
        /// field for every named web color; here the other names can be reached only as text
        /// through TryParse.
        /// </summary>
        public static readonly Color Gray = FromUint(0xFF808080);
        public static readonly Color LightGray = FromUint(0xFFD3D3D3);

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromUint(uint argb) => FromRgba((int)(argb >> 16 & 0xff), (int)(argb >> 8 & 0xff), (int)(argb & 0xff), (int)(argb >> 24));

        public static Color FromHex(string hex)
        {
            if (hex == null || hex.Length < 3) return Default;
            hex = hex.Trim();
            int start = hex[0] == '#' ? 1 : 0;
            string h = hex.Substring(start);
            int N(int i) => int.Parse(h.Substring(i, 1), NumberStyles.HexNumber) * 17;
            int NN(int i) => int.Parse(h.Substring(i, 2), NumberStyles.HexNumber);
            try
            {
                switch (h.Length)
                {
                    case 3: return FromRgb(N(0), N(1), N(2));
                    case 4: return FromRgba(N(1), N(2), N(3), N(0));
                    case 6: return FromRgb(NN(0), NN(2), NN(4));
                    case 8: return FromRgba(NN(2), NN(4), NN(6), NN(0));
                    default: return Default;
                }
            }
            catch (FormatException) { return Default; }
        }

        public string ToHex()
        {
            int C(double v) => (int)Math.Round(v * 255);
            return $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
        }

        // Named colors accepted by the XAML converter (the web colors Xamarin.Forms defines).
        static Dictionary<string, uint> _named;
        const string NamedTable =
            "AliceBlue F0F8FF,AntiqueWhite FAEBD7,Aqua 00FFFF,Aquamarine 7FFFD4,Azure F0FFFF,Beige F5F5DC,Bisque FFE4C4,Black 000000," +
            "BlanchedAlmond FFEBCD,Blue 0000FF,BlueViolet 8A2BE2,Brown A52A2A,BurlyWood DEB887,CadetBlue 5F9EA0,Chartreuse 7FFF00," +
            "Chocolate D2691E,Coral FF7F50,CornflowerBlue 6495ED,Cornsilk FFF8DC,Crimson DC143C,Cyan 00FFFF,DarkBlue 00008B," +
            "DarkCyan 008B8B,DarkGoldenrod B8860B,DarkGray A9A9A9,DarkGreen 006400,DarkKhaki BDB76B,DarkMagenta 8B008B," +
            "DarkOliveGreen 556B2F,DarkOrange FF8C00,DarkOrchid 9932CC,DarkRed 8B0000,DarkSalmon E9967A,DarkSeaGreen 8FBC8F," +
            "DarkSlateBlue 483D8B,DarkSlateGray 2F4F4F,DarkTurquoise 00CED1,DarkViolet 9400D3,DeepPink FF1493,DeepSkyBlue 00BFFF," +
            "DimGray 696969,DodgerBlue 1E90FF,Firebrick B22222,FloralWhite FFFAF0,ForestGreen 228B22,Fuchsia FF00FF,Gainsboro DCDCDC," +
            "GhostWhite F8F8FF,Gold FFD700,Goldenrod DAA520,Gray 808080,Green 008000,GreenYellow ADFF2F,Honeydew F0FFF0,HotPink FF69B4," +
            "IndianRed CD5C5C,Indigo 4B0082,Ivory FFFFF0,Khaki F0E68C,Lavender E6E6FA,LavenderBlush FFF0F5,LawnGreen 7CFC00," +
            "LemonChiffon FFFACD,LightBlue ADD8E6,LightCoral F08080,LightCyan E0FFFF,LightGoldenrodYellow FAFAD2,LightGray D3D3D3," +
            "LightGreen 90EE90,LightPink FFB6C1,LightSalmon FFA07A,LightSeaGreen 20B2AA,LightSkyBlue 87CEFA,LightSlateGray 778899," +
            "LightSteelBlue B0C4DE,LightYellow FFFFE0,Lime 00FF00,LimeGreen 32CD32,Linen FAF0E6,Magenta FF00FF,Maroon 800000," +
            "MediumAquamarine 66CDAA,MediumBlue 0000CD,MediumOrchid BA55D3,MediumPurple 9370DB,MediumSeaGreen 3CB371," +
            "MediumSlateBlue 7B68EE,MediumSpringGreen 00FA9A,MediumTurquoise 48D1CC,MediumVioletRed C71585,MidnightBlue 191970," +
            "MintCream F5FFFA,MistyRose FFE4E1,Moccasin FFE4B5,NavajoWhite FFDEAD,Navy 000080,OldLace FDF5E6,Olive 808000," +
            "OliveDrab 6B8E23,Orange FFA500,OrangeRed FF4500,Orchid DA70D6,PaleGoldenrod EEE8AA,PaleGreen 98FB98,PaleTurquoise AFEEEE," +
            "PaleVioletRed DB7093,PapayaWhip FFEFD5,PeachPuff FFDAB9,Peru CD853F,Pink FFC0CB,Plum DDA0DD,PowderBlue B0E0E6," +
            "Purple 800080,Red FF0000,RosyBrown BC8F8F,RoyalBlue 4169E1,SaddleBrown 8B4513,Salmon FA8072,SandyBrown F4A460," +
            "SeaGreen 2E8B57,SeaShell FFF5EE,Sienna A0522D,Silver C0C0C0,SkyBlue 87CEEB,SlateBlue 6A5ACD,SlateGray 708090,Snow FFFAFA," +
            "SpringGreen 00FF7F,SteelBlue 4682B4,Tan D2B48C,Teal 008080,Thistle D8BFD8,Tomato FF6347,Turquoise 40E0D0,Violet EE82EE," +
            "Wheat F5DEB3,White FFFFFF,WhiteSmoke F5F5F5,Yellow FFFF00,YellowGreen 9ACD32";

        // "Transparent", "Default", a named color, "#hex", "Color.Name", or "rgb(r,g,b)" / "rgba(r,g,b,a)".
        public static bool TryParse(string text, out Color color)
        {
            color = Default;
            if (string.IsNullOrWhiteSpace(text)) return false;
            text = text.Trim();
            if (text.StartsWith("#")) { color = FromHex(text); return !color.IsDefault; }
            if (text.StartsWith("Color.")) text = text.Substring(6);
            if (text.Equals("Transparent", StringComparison.OrdinalIgnoreCase)) { color = Transparent; return true; }
            if (text.Equals("Default", StringComparison.OrdinalIgnoreCase)) return true;
            if (text.StartsWith("rgb", StringComparison.OrdinalIgnoreCase) && text.Contains("("))
            {
                var parts = text.Substring(text.IndexOf('(') + 1).TrimEnd(')').Split(',');
                double P(int i) => double.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
                color = FromRgba((int)P(0), (int)P(1), (int)P(2), parts.Length > 3 ? (int)Math.Round(P(3) * 255) : 255);
                return true;
            }
            if (_named == null)
            {
                var named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in NamedTable.Split(','))
                {
                    var pair = entry.Split(' ');
                    named[pair[0]] = 0xFF000000 | uint.Parse(pair[1], NumberStyles.HexNumber);
                }
                _named = named;
            }
            if (!_named.TryGetValue(text, out var argb)) return false;
            color = FromUint(argb);
            return true;
        }

        public static implicit operator System.Drawing.Color(Color color)
            => color.IsDefault ? System.Drawing.Color.Empty
                : System.Drawing.Color.FromArgb((int)Math.Round(color.A * 255), (int)Math.Round(color.R * 255), (int)Math.Round(color.G * 255), (int)Math.Round(color.B * 255));

        public static implicit operator Color(System.Drawing.Color color)
            => color.IsEmpty ? Default : FromRgba(color.R, color.G, color.B, color.A);

        public bool Equals(Color other) => _isDefault == other._isDefault && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, _isDefault);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// Xamarin.Forms' ToString gives a bracketed list of the A, R, G, B, Hue, Saturation and
        /// Luminosity values. This stub instead returns "[Color: Default]" or the #AARRGGBB text
        /// from ToHex, so opaque red gives "#FFFF0000".
        /// </summary>
        public override string ToString() => IsDefault ? "[Color: Default]" : ToHex();
    }
}
