// Stand-in for Xamarin.Forms' type converters: turns XAML strings and bound values into the target property's type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public static class TypeConversion
    {
        public static bool TryConvert(object value, Type target, out object result)
        {
            result = value;
            if (target == null || target == typeof(object)) return true;
            var underlying = Nullable.GetUnderlyingType(target);
            if (value == null) { result = null; return !target.IsValueType || underlying != null; }
            if (underlying != null) target = underlying;
            if (target.IsInstanceOfType(value)) return true;
            if (value is string text && TryFromString(text, target, out result)) return true;
            if (target == typeof(string)) { result = System.Convert.ToString(value, CultureInfo.CurrentCulture); return true; }
            if (value is Color color && target.IsAssignableFrom(typeof(SolidColorBrush))) { result = new SolidColorBrush(color); return true; }
            if (target.IsEnum && value is IConvertible && !(value is string))
            {
                try { result = Enum.ToObject(target, value); return true; } catch (ArgumentException) { }
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !(value is string))
            {
                try { result = System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture); return true; }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { }
            }
            var op = ImplicitOperator(value.GetType(), target);
            if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
            result = null;
            return false;
        }

        public static object Convert(object value, Type target)
            => TryConvert(value, target, out var result) ? result
                : throw new InvalidCastException($"Cannot convert \"{value}\" into {target}");

        static bool TryFromString(string text, Type target, out object result)
        {
            result = null;
            var ci = CultureInfo.InvariantCulture;
            var t = text.Trim();
            if (target == typeof(string)) { result = text; return true; }
            if (target.IsEnum)
            {
                var name = t.Contains('.') && !t.Contains(',') ? t.Substring(t.LastIndexOf('.') + 1) : t;
                if (Enum.TryParse(target, name.Replace('|', ','), true, out result)) return true;
                return false;
            }
            if (target == typeof(bool)) { if (bool.TryParse(t, out var b)) { result = b; return true; } return false; }
            if (target == typeof(double) || target == typeof(float) || target == typeof(decimal))
            {
                if (double.TryParse(t, NumberStyles.Float, ci, out var d)) { result = System.Convert.ChangeType(d, target, ci); return true; }
                // Any double, float or decimal target accepts a NamedSize name here, always sized
                // as for a Label. In Xamarin.Forms, only font-size properties accept named sizes,
                // through FontSizeConverter.
                if (Enum.TryParse<NamedSize>(t, true, out var named)) { result = System.Convert.ChangeType(Device.GetNamedSize(named, typeof(Label)), target, ci); return true; }
                return false;
            }
            if (target.IsPrimitive)
            {
                try { result = System.Convert.ChangeType(t, target, ci); return true; } catch (Exception) { return false; }
            }
            if (target == typeof(Color)) { var ok = Color.TryParse(t, out var c); result = c; return ok; }
            if (target == typeof(Thickness)) { var ok = Thickness.TryParse(t, out var v); result = v; return ok; }
            if (target == typeof(LayoutOptions)) { var ok = LayoutOptions.TryParse(t, out var v); result = v; return ok; }
            if (target == typeof(GridLength)) { var ok = GridLength.TryParse(t, out var v); result = v; return ok; }
            if (target == typeof(Keyboard)) { var ok = Keyboard.TryParse(t, out var v); result = v; return ok; }
            if (target == typeof(CornerRadius))
            {
                var p = t.Split(',').Select(s => double.Parse(s, ci)).ToArray();
                result = p.Length == 4 ? new CornerRadius(p[0], p[1], p[2], p[3]) : new CornerRadius(p[0]);
                return true;
            }
            if (target == typeof(Uri)) { result = new Uri(t, UriKind.RelativeOrAbsolute); return true; }
            if (target == typeof(TimeSpan)) { var ok = TimeSpan.TryParse(t, ci, out var v); result = v; return ok; }
            if (target == typeof(DateTime)) { var ok = DateTime.TryParse(t, ci, DateTimeStyles.None, out var v); result = v; return ok; }
            if (target == typeof(Type)) { result = Type.GetType(t); return result != null; }
            if (typeof(Brush).IsAssignableFrom(target))
            {
                if (!Color.TryParse(t, out var c)) return false;
                result = new SolidColorBrush(c);
                return true;
            }
            if (target == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                foreach (var part in t.Split(',')) { if (!GridLength.TryParse(part, out var g)) return false; rows.Add(new RowDefinition { Height = g }); }
                result = rows;
                return true;
            }
            if (target == typeof(ColumnDefinitionCollection))
            {
                var cols = new ColumnDefinitionCollection();
                foreach (var part in t.Split(',')) { if (!GridLength.TryParse(part, out var g)) return false; cols.Add(new ColumnDefinition { Width = g }); }
                result = cols;
                return true;
            }
            if (target == typeof(IList<string>)) { result = t.Split(',').Select(s => s.Trim()).ToList(); return true; }
            if (target == typeof(ImageSource)) { result = (ImageSource)t; return true; }
            var op = ImplicitOperator(typeof(string), target);
            if (op != null) { result = op.Invoke(null, new object[] { text }); return true; }
            return false;
        }

        static MethodInfo ImplicitOperator(Type from, Type to)
        {
            foreach (var owner in new[] { to, from })
                foreach (var m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && to.IsAssignableFrom(m.ReturnType))
                    {
                        var ps = m.GetParameters();
                        if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from)) return m;
                    }
            return null;
        }
    }
}
