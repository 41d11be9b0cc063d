// Stand-in for Xamarin.Forms' ResourceDictionary, Style and Setter: keyed resources with merged dictionaries,
// styles (explicit, implicit by TargetType, BasedOn) whose setters lose against values set on the element itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    /// <summary>
    /// A lookup checks the dictionary's own keys, then its merged dictionaries from the last added
    /// to the first. Changes in merged dictionaries are passed on through ValuesChanged, with null
    /// keys when the merged list itself changes. A Style applies its BasedOn setters before its
    /// own; a binding setter is skipped where the property is already set, and plain values go
    /// through SetStyleValue.
    /// </summary>
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null) foreach (ResourceDictionary d in e.NewItems) d.ValuesChanged += (_, keys) => OnValuesChanged(keys);
                OnValuesChanged(null);
            };
        }

        internal event EventHandler<ICollection<string>> ValuesChanged;

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value)) return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set { _values[index] = value; OnValuesChanged(new[] { index }); }
        }

        public void Add(string key, object value)
        {
            if (_values.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _values.Add(key, value);
            OnValuesChanged(new[] { key });
        }

        // Implicit style: keyed by its target type's full name.
        public void Add(Style style)
        {
            if (style.TargetType == null) throw new ArgumentException("Style without TargetType");
            this[style.TargetType.FullName] = style;
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && _values.TryGetValue(key, out value)) return true;
            for (int i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        void OnValuesChanged(ICollection<string> keys) => ValuesChanged?.Invoke(this, keys);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target)
        {
            if (Value is BindingBase binding) { if (!target.IsSet(Property)) target.SetBinding(Property, binding); }
            else target.SetStyleValue(Property, Value);
        }

        internal void Unapply(BindableObject target)
        {
            if (Value is BindingBase) { if (target.GetBinding(Property) == Value) target.RemoveBinding(Property); }
            else target.ClearStyleValue(Property);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType)); }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        IEnumerable<Setter> AllSetters()
        {
            if (BasedOn != null) foreach (var s in BasedOn.AllSetters()) yield return s;
            foreach (var s in Setters) yield return s;
        }

        internal void Apply(BindableObject target)
        {
            if (!TargetType.IsInstanceOfType(target)) return;
            foreach (var setter in AllSetters()) if (setter.Property != null) setter.Apply(target);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var setter in AllSetters()) if (setter.Property != null) setter.Unapply(target);
        }
    }
}
