// Stand-in for Xamarin.Forms' VisualElement and View: visibility, enabled state, colors, size requests,
// styles (explicit and implicit), resources, navigation access and gesture recognizers. Nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Xamarin.Forms
{
    public abstract class NavigableElement : Element
    {
        INavigation _navigation;
        public INavigation Navigation => _navigation ?? (_navigation = new ElementNavigation(this));
    }

    public class VisualElement : NavigableElement, IResourcesProvider
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnStyleChanged((Style)o, (Style)n));

        ResourceDictionary _resources;
        Style _implicitStyle;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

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

        // The implicit style is the one keyed by the element's type name.
        void ApplyImplicitStyle()
        {
            if (IsSet(StyleProperty) && Style != null) return;
            // Only the element's own type name is looked up. Xamarin.Forms also walks the base
            // types for styles marked ApplyToDerivedTypes, so here a style keyed by a base type is
            // never applied implicitly.
            var found = TryGetResource(GetType().FullName, out var value) ? value as Style : null;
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
}
