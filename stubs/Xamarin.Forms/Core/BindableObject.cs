// Stand-in for Xamarin.Forms' BindableObject and BindableProperty: a per-object property store with defaults,
// validation, coercion, change callbacks, bindings, style values and an inherited BindingContext.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        public static readonly object UnsetValue = new object();

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode,
            ValidateValueDelegate validate, BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing,
            CoerceValueDelegate coerce, CreateDefaultValueDelegate creator)
        {
            PropertyName = name ?? throw new ArgumentNullException(nameof(name));
            ReturnType = returnType ?? throw new ArgumentNullException(nameof(returnType));
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue;
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            ValidateValue = validate; PropertyChanged = changed; PropertyChanging = changing;
            CoerceValue = coerce; DefaultValueCreator = creator;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        internal object GetDefault(BindableObject bindable) => DefaultValueCreator != null ? DefaultValueCreator(bindable) : DefaultValue;

        public override string ToString() => (DeclaringType?.Name + "." + PropertyName);
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        [Flags]
        internal enum SetFlags { None = 0, Manual = 1, FromStyle = 2, FromBinding = 4 }

        internal sealed class Slot
        {
            public object Value;
            public bool HasValue, FromStyle, DefaultCreated;
            public BindingExpression Binding;
        }

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextHasChanged());

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        object _inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => _slots.TryGetValue(BindingContextProperty, out var s) && s.HasValue ? s.Value : _inheritedContext;
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty property, bool create)
        {
            if (!_slots.TryGetValue(property, out var slot) && create)
                _slots[property] = slot = new Slot();
            return slot;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (property == BindingContextProperty) return BindingContext;
            var slot = GetSlot(property, false);
            if (slot != null && (slot.HasValue || slot.DefaultCreated)) return slot.Value;
            if (property.DefaultValueCreator == null) return property.DefaultValue;
            slot = GetSlot(property, true);
            slot.Value = property.DefaultValueCreator(this);
            slot.DefaultCreated = true;
            return slot.Value;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            SetValueCore(property, value, SetFlags.Manual);
        }

        public bool IsSet(BindableProperty property) => GetSlot(property, false)?.HasValue == true;

        public void ClearValue(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot == null || !slot.HasValue) return;
            var old = GetValue(property);
            slot.HasValue = false; slot.FromStyle = false; slot.DefaultCreated = false;
            var now = GetValue(property);
            // No changing delegate runs when a value is cleared, unlike Xamarin.Forms, which calls
            // it before the cleared value takes effect.
            if (!Equals(old, now)) Changed(property, old, now);
        }

        internal void SetValueCore(BindableProperty property, object value, SetFlags flags)
        {
            var slot = GetSlot(property, true);
            if ((flags & SetFlags.FromStyle) != 0 && slot.HasValue && !slot.FromStyle) return;
            if ((flags & SetFlags.Manual) != 0 && slot.Binding != null && !slot.Binding.Applying)
            {
                var mode = slot.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) RemoveBinding(property);
            }
            if (value != null && !property.ReturnType.IsInstanceOfType(value) && value != BindableProperty.UnsetValue)
            {
                if (!TypeConversion.TryConvert(value, property.ReturnType, out var converted))
                    throw new ArgumentException($"Value of type {value.GetType()} can not be converted to {property.ReturnType} for {property.PropertyName}");
                value = converted;
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.CoerceValue != null) value = property.CoerceValue(this, value);
            var old = GetValue(property);
            bool same = Equals(old, value);
            // Only the property's changing delegate runs before a change; this stub has no
            // PropertyChanging event or OnPropertyChanging method, both of which Xamarin.Forms'
            // BindableObject raises first.
            if (!same) property.PropertyChanging?.Invoke(this, old, value);
            slot.Value = value; slot.HasValue = true;
            slot.FromStyle = (flags & SetFlags.FromStyle) != 0;
            if (!same) Changed(property, old, value);
        }

        void Changed(BindableProperty property, object old, object value)
        {
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
            var binding = GetSlot(property, false)?.Binding;
            if (binding != null && !binding.Applying) binding.TargetChanged();
        }

        // Styles: applied values lose against local ones and are removed when the style goes.
        internal void SetStyleValue(BindableProperty property, object value) => SetValueCore(property, value, SetFlags.FromStyle);

        internal void ClearStyleValue(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot != null && slot.FromStyle) ClearValue(property);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var slot = GetSlot(targetProperty, true);
            slot.Binding = new BindingExpression(binding, this, targetProperty);
            slot.Binding.Apply(BindingSourceFor(targetProperty));
        }

        public void RemoveBinding(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot?.Binding == null) return;
            slot.Binding.Unapply();
            slot.Binding = null;
        }

        internal BindingBase GetBinding(BindableProperty property) => GetSlot(property, false)?.Binding?.Binding;

        object BindingSourceFor(BindableProperty property) => property == BindingContextProperty ? _inheritedContext : BindingContext;

        internal void SetValueFromBinding(BindableProperty property, object value) => SetValueCore(property, value, SetFlags.FromBinding);

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            var slot = bindable.GetSlot(BindingContextProperty, false);
            if (slot?.Binding != null)
            {
                bindable._inheritedContext = value;
                slot.Binding.Apply(value);
                return;
            }
            if (slot != null && slot.HasValue) { bindable._inheritedContext = value; return; }
            if (ReferenceEquals(bindable._inheritedContext, value)) return;
            bindable._inheritedContext = value;
            bindable.OnPropertyChanged(nameof(BindingContext));
            bindable.BindingContextHasChanged();
        }

        void BindingContextHasChanged()
        {
            ApplyBindings();
            OnBindingContextChanged();
        }

        protected void ApplyBindings()
        {
            var context = BindingContext;
            foreach (var pair in new List<KeyValuePair<BindableProperty, Slot>>(_slots))
                if (pair.Value.Binding != null && pair.Key != BindingContextProperty)
                    pair.Value.Binding.Apply(context, true);
        }

        protected virtual void OnBindingContextChanged() { }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
