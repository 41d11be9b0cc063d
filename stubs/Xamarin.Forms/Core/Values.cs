// Stand-in for Xamarin.Forms' layout and text values: Thickness, LayoutOptions, GridLength, CornerRadius, Keyboard, Brush
// and the enums the views use.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        public static bool TryParse(string text, out Thickness thickness)
        {
            thickness = default;
            var parts = text.Split(',');
            var v = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out v[i])) return false;
            switch (v.Length)
            {
                case 1: thickness = new Thickness(v[0]); return true;
                case 2: thickness = new Thickness(v[0], v[1]); return true;
                case 4: thickness = new Thickness(v[0], v[1], v[2], v[3]); return true;
                default: return false;
            }
        }

        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public static bool TryParse(string text, out LayoutOptions options)
        {
            text = text.Trim();
            if (text.StartsWith("LayoutOptions.")) text = text.Substring(14);
            var field = typeof(LayoutOptions).GetField(text);
            options = field != null ? (LayoutOptions)field.GetValue(null) : default;
            return field != null;
        }

        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength : IEquatable<GridLength>
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        /// <summary>
        /// Any value is stored as given, negative or NaN included; Xamarin.Forms' GridLength
        /// constructor throws ArgumentException for such values.
        /// </summary>
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        public static bool TryParse(string text, out GridLength length)
        {
            text = text.Trim();
            length = default;
            if (text.Equals("auto", StringComparison.OrdinalIgnoreCase)) { length = Auto; return true; }
            if (text.EndsWith("*"))
            {
                var n = text.Substring(0, text.Length - 1).Trim();
                if (n.Length == 0) { length = Star; return true; }
                if (!double.TryParse(n, NumberStyles.Number, CultureInfo.InvariantCulture, out var s)) return false;
                length = new GridLength(s, GridUnitType.Star);
                return true;
            }
            if (!double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var v)) return false;
            length = new GridLength(v);
            return true;
        }

        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
    }

    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    /// <summary>
    /// Only Default and Medium exist in this stub. Xamarin.Forms also defines Micro, Small, Large,
    /// Body, Header, Title, Subtitle and Caption, so names such as Small fail to parse as a size
    /// here.
    /// </summary>
    public enum NamedSize { Default, Medium }
    public enum TextAlignment { Start, Center, End }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum StackOrientation { Vertical, Horizontal }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }

    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }
        /// <summary>
        /// Only these three keyboards exist in this stub. Xamarin.Forms' Keyboard also has Chat,
        /// Plain, Telephone, Text and Url, so TryParse returns false for those names here.
        /// </summary>
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");

        public static bool TryParse(string text, out Keyboard keyboard)
        {
            text = text.Trim();
            if (text.StartsWith("Keyboard.")) text = text.Substring(9);
            keyboard = typeof(Keyboard).GetProperty(text)?.GetValue(null) as Keyboard;
            return keyboard != null;
        }

        public override string ToString() => _name;
    }

    public abstract class Brush : Element { }

    public class SolidColorBrush : Brush
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SolidColorBrush), Color.Default);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public static implicit operator SolidColorBrush(Color color) => new SolidColorBrush(color);
    }
}
