// Stand-in for Xamarin.Forms' VisualElement and View: visibility, enabled state, colors, size requests, focus,
// styles (explicit and implicit), resources, navigation access and gesture recognizers. Nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public abstract class NavigableElement : Element
    {
        INavigation _navigation;
        public INavigation Navigation => _navigation ?? (_navigation = new ElementNavigation(this));
    }

    public class VisualElement : NavigableElement, IResourcesProvider
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnStyleChanged((Style)o, (Style)n));
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);

        ResourceDictionary _resources;
        Style _implicitStyle;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        // No layout pass runs: the size is the requested one, else unknown (-1) as before a real layout.
        public double Width => WidthRequest;
        public double Height => HeightRequest;
        public double X => 0;
        public double Y => 0;
        public Rectangle Bounds => new Rectangle(0, 0, Width, Height);

        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        public bool IsResourcesCreated => _resources != null;

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null) Resources = new ResourceDictionary();
                return _resources;
            }
            set
            {
                if (_resources == value) return;
                _resources = value;
                if (value != null) value.ValuesChanged += (s, keys) => OnParentResourcesChanged(keys);
                OnParentResourcesChanged();
            }
        }

        public bool Focus()
        {
            if (!IsEnabled || !IsVisible) return false;
            foreach (var e in (Parent as VisualElement)?.RootOf().Descendants() ?? Descendants())
                if (e != this && e is VisualElement v && v.IsFocused) v.Unfocus();
            if (IsFocused) return true;
            SetValueCore(IsFocusedProperty, true, SetFlags.None);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValueCore(IsFocusedProperty, false, SetFlags.None);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        VisualElement RootOf()
        {
            var e = this;
            while (e.Parent is VisualElement p) e = p;
            return e;
        }

        void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            oldStyle?.Unapply(this);
            if (newStyle != null)
            {
                _implicitStyle?.Unapply(this);
                newStyle.Apply(this);
            }
            else ApplyImplicitStyle();
        }

        // The implicit style is the one keyed by the element's type name (or a base type's with ApplyToDerivedTypes).
        void ApplyImplicitStyle()
        {
            if (IsSet(StyleProperty) && Style != null) return;
            Style found = null;
            for (var t = GetType(); t != null && t != typeof(BindableObject) && found == null; t = t.BaseType)
                if (TryGetResource(t.FullName, out var value) && value is Style s && (t == GetType() || s.ApplyToDerivedTypes)) found = s;
            if (found == _implicitStyle) return;
            _implicitStyle?.Unapply(this);
            _implicitStyle = found;
            found?.Apply(this);
        }

        internal override void OnParentResourcesChanged(ICollection<string> keys = null)
        {
            ApplyImplicitStyle();
            base.OnParentResourcesChanged(keys);
        }

        protected virtual void OnSizeAllocated(double width, double height) { }
        protected virtual void InvalidateMeasure() { }
        public void BatchBegin() { }
        public void BatchCommit() { }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            var gestures = new ObservableCollection<IGestureRecognizer>();
            gestures.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var g in e.OldItems) RemoveOwned(g as Element);
                if (e.NewItems != null) foreach (var g in e.NewItems) AddOwned(g as Element);
                if (e.Action == NotifyCollectionChangedAction.Reset) foreach (var g in _gestureCopy) RemoveOwned(g as Element);
                _gestureCopy = new List<IGestureRecognizer>(gestures);
            };
            GestureRecognizers = gestures;
        }

        List<IGestureRecognizer> _gestureCopy = new List<IGestureRecognizer>();

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public abstract class Behavior : BindableObject
    {
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    // Animations finish at once: the final value is set and the task completes.
    public static class ViewExtensions
    {
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        { view.Opacity = opacity; return Task.FromResult(true); }
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        { view.TranslationX = x; view.TranslationY = y; return Task.FromResult(true); }
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        { view.Scale = scale; return Task.FromResult(true); }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        { view.Rotation = rotation; return Task.FromResult(true); }
    }

    public class Easing
    {
        readonly Func<double, double> _f;
        public Easing(Func<double, double> easingFunc) { _f = easingFunc; }
        public double Ease(double v) => _f(v);
        public static readonly Easing Linear = new Easing(x => x);
    }
}
