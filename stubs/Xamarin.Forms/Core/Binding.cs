// Stand-in for Xamarin.Forms' Binding, BindingBase and the binding expression: dotted and indexed paths that follow
// INotifyPropertyChanged, converters, string formats, explicit sources, and two-way updates back to the source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        /// <summary>
        /// These settings can be changed at any time in this stub, while Xamarin.Forms throws
        /// InvalidOperationException when a binding that is already applied is changed.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            // A null or empty path is accepted here and later read as the self path, while
            // Xamarin.Forms' Binding constructor throws for a null or blank path.
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter;
            StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    // One binding applied to one target property.
    internal sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        readonly string[] _parts;
        object _context;
        bool _sending;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property)
        {
            Binding = binding; _target = target; _property = property;
            var path = (binding as Binding)?.Path?.Trim();
            _parts = SplitPath(string.IsNullOrEmpty(path) ? Forms.Binding.SelfPath : path);
        }

        public BindingBase Binding { get; }
        public bool Applying { get; private set; }
        public BindingMode Mode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;
        Binding B => Binding as Binding;

        public void Apply(object context, bool contextChanged = false)
        {
            var source = B?.Source ?? context;
            if (contextChanged && B?.Source != null) return;
            _context = source;
            Unsubscribe();
            var mode = Mode;
            if (mode == BindingMode.OneWayToSource) { Subscribe(source); SendToSource(); return; }
            if (mode != BindingMode.OneTime) Subscribe(source);
            PushToTarget();
        }

        public void Unapply() { Unsubscribe(); _context = null; }

        void PushToTarget()
        {
            object value;
            if (_context == null) value = Binding.FallbackValue ?? _property.GetDefault(_target);
            else if (!TryResolve(_context, out value, out _, out _)) value = Binding.FallbackValue ?? _property.GetDefault(_target);
            else value = Convert(value);
            Applying = true;
            try { _target.SetValueFromBinding(_property, value); }
            catch (ArgumentException) { }
            finally { Applying = false; }
        }

        object Convert(object value)
        {
            if (B?.Converter != null)
                value = B.Converter.Convert(value, _property.ReturnType, B.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == null && Binding.TargetNullValue != null) value = Binding.TargetNullValue;
            if (Binding.StringFormat != null && value != null)
                value = string.Format(CultureInfo.CurrentCulture, Binding.StringFormat, value);
            if (value != null && !_property.ReturnType.IsInstanceOfType(value))
                value = TypeConversion.TryConvert(value, _property.ReturnType, out var converted) ? converted : _property.GetDefault(_target);
            return value;
        }

        // The target changed by itself (typed text, a ticked check box...): two-way bindings write back.
        public void TargetChanged()
        {
            var mode = Mode;
            if (mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource) SendToSource();
        }

        void SendToSource()
        {
            if (_context == null || _sending || _parts.Length == 0 || _parts[_parts.Length - 1] == ".") return;
            object owner = _context;
            for (int i = 0; i < _parts.Length - 1 && owner != null; i++)
                if (!TryStep(owner, _parts[i], out owner)) return;
            if (owner == null) return;
            var value = _target.GetValue(_property);
            _sending = true;
            try
            {
                var last = _parts[_parts.Length - 1];
                var type = MemberType(owner, last);
                if (type == null) return;
                if (B?.Converter != null)
                    value = B.Converter.ConvertBack(value, type, B.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value != null && !type.IsInstanceOfType(value) && TypeConversion.TryConvert(value, type, out var converted)) value = converted;
                SetMember(owner, last, value);
            }
            finally { _sending = false; }
        }

        bool TryResolve(object source, out object value, out object owner, out string last)
        {
            value = source; owner = null; last = null;
            foreach (var part in _parts)
            {
                if (value == null) return true;
                owner = value; last = part;
                if (!TryStep(value, part, out value)) return false;
            }
            return true;
        }

        void Subscribe(object source)
        {
            var current = source;
            foreach (var part in _parts)
            {
                if (current == null) break;
                if (current is INotifyPropertyChanged npc && part != ".")
                {
                    var name = part.StartsWith("[") ? "Item" : part;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (name == "Item" && e.PropertyName.StartsWith("Item")))
                            OnSourceChanged();
                    };
                    // The handler is attached directly, so the source keeps this expression and
                    // its target reachable until Unsubscribe runs; Xamarin.Forms attaches such
                    // handlers through weak proxies.
                    npc.PropertyChanged += handler;
                    _subscriptions.Add((npc, handler));
                }
                if (!TryStep(current, part, out current)) break;
            }
        }

        void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions) source.PropertyChanged -= handler;
            _subscriptions.Clear();
        }

        void OnSourceChanged()
        {
            if (_sending) return;
            Unsubscribe();
            Subscribe(_context);
            if (Mode != BindingMode.OneWayToSource) PushToTarget();
        }

        static string[] SplitPath(string path)
        {
            var parts = new List<string>();
            foreach (var raw in path.Split('.'))
            {
                var part = raw.Trim();
                if (part.Length == 0) { if (parts.Count == 0) parts.Add("."); continue; }
                int bracket = part.IndexOf('[');
                if (bracket > 0) { parts.Add(part.Substring(0, bracket)); part = part.Substring(bracket); }
                while (part.StartsWith("["))
                {
                    int end = part.IndexOf(']');
                    parts.Add(part.Substring(0, end + 1));
                    part = part.Substring(end + 1);
                }
                if (part.Length > 0) parts.Add(part);
            }
            if (parts.Count > 1 && parts[0] == ".") parts.RemoveAt(0);
            return parts.ToArray();
        }

        static bool TryStep(object owner, string part, out object value)
        {
            value = null;
            if (part == ".") { value = owner; return true; }
            if (part.StartsWith("["))
            {
                var index = part.Substring(1, part.Length - 2).Trim();
                if (owner is IList list && int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                {
                    if (i < 0 || i >= list.Count) return false;
                    value = list[i]; return true;
                }
                if (owner is IDictionary dict) { value = dict.Contains(index) ? dict[index] : null; return dict.Contains(index); }
                var indexer = Indexer(owner.GetType(), out var keyType);
                if (indexer == null || !TypeConversion.TryConvert(index, keyType, out var key)) return false;
                try { value = indexer.GetValue(owner, new[] { key }); return true; }
                catch (TargetInvocationException) { return false; }
            }
            var prop = Property(owner.GetType(), part);
            if (prop != null) { value = prop.GetValue(owner); return true; }
            var field = owner.GetType().GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field != null) { value = field.GetValue(owner); return true; }
            return false;
        }

        static Type MemberType(object owner, string part)
        {
            if (part.StartsWith("[")) return owner is IList || owner is IDictionary ? typeof(object) : Indexer(owner.GetType(), out _)?.PropertyType;
            return Property(owner.GetType(), part)?.PropertyType ?? owner.GetType().GetField(part)?.FieldType;
        }

        static void SetMember(object owner, string part, object value)
        {
            if (part.StartsWith("["))
            {
                var index = part.Substring(1, part.Length - 2).Trim();
                if (owner is IList list && int.TryParse(index, out int i)) list[i] = value;
                else if (owner is IDictionary dict) dict[index] = value;
                else if (Indexer(owner.GetType(), out var keyType) is PropertyInfo p && p.CanWrite && TypeConversion.TryConvert(index, keyType, out var key))
                    p.SetValue(owner, value, new[] { key });
                return;
            }
            var prop = Property(owner.GetType(), part);
            if (prop != null && prop.CanWrite && prop.SetMethod.IsPublic) prop.SetValue(owner, value);
            else owner.GetType().GetField(part)?.SetValue(owner, value);
        }

        static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            foreach (var i in type.GetInterfaces())
            {
                var p = i.GetProperty(name);
                if (p != null) return p;
            }
            return null;
        }

        static PropertyInfo Indexer(Type type, out Type keyType)
        {
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var args = p.GetIndexParameters();
                if (args.Length == 1) { keyType = args[0].ParameterType; return p; }
            }
            keyType = null;
            return null;
        }
    }
}
