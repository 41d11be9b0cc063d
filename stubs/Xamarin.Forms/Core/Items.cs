// Stand-in for Xamarin.Forms' templated item views: DataTemplate, CollectionView and CarouselView (one view per item
// from the template, following INotifyCollectionChanged; the carousel's current item) with their linear items layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ElementTemplate
    {
        protected ElementTemplate() { }
        internal Func<object> LoadTemplate { get; set; }
    }

    public class DataTemplate : ElementTemplate
    {
        /// <summary>
        /// A template with no LoadTemplate gives null in this stub, unlike Xamarin.Forms, which
        /// throws InvalidOperationException.
        /// </summary>
        public object CreateContent() => LoadTemplate?.Invoke();
    }

    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum SnapPointsType { None, Mandatory, MandatorySingle }
    public enum SnapPointsAlignment { Start, Center, End }

    public interface IItemsLayout { }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        public static readonly BindableProperty SnapPointsAlignmentProperty = BindableProperty.Create(nameof(SnapPointsAlignment), typeof(SnapPointsAlignment), typeof(ItemsLayout), SnapPointsAlignment.Start);
        public static readonly BindableProperty SnapPointsTypeProperty = BindableProperty.Create(nameof(SnapPointsType), typeof(SnapPointsType), typeof(ItemsLayout), SnapPointsType.None);

        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }

        public ItemsLayoutOrientation Orientation { get; set; }
        public SnapPointsAlignment SnapPointsAlignment { get => (SnapPointsAlignment)GetValue(SnapPointsAlignmentProperty); set => SetValue(SnapPointsAlignmentProperty, value); }
        public SnapPointsType SnapPointsType { get => (SnapPointsType)GetValue(SnapPointsTypeProperty); set => SetValue(SnapPointsTypeProperty, value); }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(LinearItemsLayout), 0d);
        public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }

        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
    }

    // Realizes one element per item of an items source, kept in step with INotifyCollectionChanged. Like the platform's
    // adapter, a new source is realized at the next layout: here when its items are first looked at.
    internal sealed class ItemRealizer<T> where T : Element
    {
        readonly Element _owner;
        readonly Func<object, T> _create;
        readonly Action _changed;
        readonly List<T> _items = new List<T>();
        IEnumerable _source;
        bool _pending;

        public ItemRealizer(Element owner, Func<object, T> create, Action changed) { _owner = owner; _create = create; _changed = changed; }

        public List<T> Items { get { if (_pending) Reset(); return _items; } }

        public void SetSource(IEnumerable source)
        {
            if (_source is INotifyCollectionChanged oldNcc) oldNcc.CollectionChanged -= OnCollectionChanged;
            _source = source;
            if (_source is INotifyCollectionChanged newNcc) newNcc.CollectionChanged += OnCollectionChanged;
            _pending = true;
        }

        public void Invalidate() => _pending = true;

        public void Reset()
        {
            _pending = false;
            foreach (var item in _items) if (item.Parent == _owner) item.Parent = null;
            _items.Clear();
            if (_source != null) foreach (var data in _source) _items.Add(Create(data));
            _changed();
        }

        T Create(object data)
        {
            var element = _create(data);
            element.Parent = _owner;
            return element;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_pending) return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0 && e.NewStartingIndex <= _items.Count:
                    for (int i = 0; i < e.NewItems.Count; i++) _items.Insert(e.NewStartingIndex + i, Create(e.NewItems[i]));
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= _items.Count:
                    for (int i = 0; i < e.OldItems.Count; i++) { _items[e.OldStartingIndex].Parent = null; _items.RemoveAt(e.OldStartingIndex); }
                    break;
                default:
                    Reset();
                    return;
            }
            _changed();
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realizer.Invalidate());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);

        internal readonly ItemRealizer<View> Realizer;
        List<Element> _logical = new List<Element>();

        protected ItemsView() { Realizer = new ItemRealizer<View>(this, CreateItemView, Refresh); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        // One view per item (BindingContext = the item).
        public IReadOnlyList<View> ItemViews => Realizer.Items;
        public override IReadOnlyList<Element> LogicalChildren { get { _ = Realizer.Items; return _logical; } }

        // Nothing is drawn, so there is no scroll position to keep.
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
        /// <summary>
        /// Neither overload raises the ScrollToRequested event that Xamarin.Forms' ItemsView raises
        /// for its renderer, so no handler ever sees a scroll request.
        /// </summary>
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }

        // The user tapped an item (the current item for CarouselView).
        public virtual void SendItemTapped(object item) { }

        internal int IndexOf(object item)
        {
            int i = 0;
            if (ItemsSource != null) foreach (var x in ItemsSource) { if (Equals(x, item)) return i; i++; }
            return -1;
        }

        protected virtual void OnItemsSourceChanged() => Realizer.SetSource(ItemsSource);

        View CreateItemView(object item)
        {
            var content = ItemTemplate?.CreateContent();
            if (content is ViewCell cell) content = cell.View;
            var view = content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        void Refresh()
        {
            _logical = new List<Element>(Realizer.Items);
            OnPropertyChanged(nameof(LogicalChildren));
        }
    }

    public class CollectionView : ItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(CollectionView), LinearItemsLayout.Vertical);

        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
    }

    public class CurrentItemChangedEventArgs : EventArgs
    {
        public CurrentItemChangedEventArgs(object previousItem, object currentItem) { PreviousItem = previousItem; CurrentItem = currentItem; }
        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(o, n));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty PeekAreaInsetsProperty = BindableProperty.Create(nameof(PeekAreaInsets), typeof(Thickness), typeof(CarouselView), default(Thickness));
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { SnapPointsType = SnapPointsType.MandatorySingle, SnapPointsAlignment = SnapPointsAlignment.Center });

        bool _syncing;

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        public Thickness PeekAreaInsets { get => (Thickness)GetValue(PeekAreaInsetsProperty); set => SetValue(PeekAreaInsetsProperty, value); }
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        public override void SendItemTapped(object item) { CurrentItem = item; }

        protected override void OnItemsSourceChanged()
        {
            base.OnItemsSourceChanged();
            if (_observed != null) _observed.CollectionChanged -= OnItemsChanged;
            _observed = ItemsSource as INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += OnItemsChanged;
            object first = null;
            if (ItemsSource != null) foreach (var x in ItemsSource) { first = x; break; }
            _syncing = true;
            Position = 0;
            _syncing = false;
            CurrentItem = first;
        }

        INotifyCollectionChanged _observed;

        // Like the platform's carousel: when the items change and the current item is not among them, the item at the position becomes current.
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CurrentItem == null || IndexOf(CurrentItem) < 0) CurrentItem = ItemAt(Position) ?? ItemAt(0);
        }

        object ItemAt(int index)
        {
            int i = 0;
            if (ItemsSource != null) foreach (var x in ItemsSource) { if (i++ == index) return x; }
            return null;
        }

        void OnPositionChanged(int oldPosition, int newPosition)
        {
            if (_syncing) return;
            _syncing = true;
            CurrentItem = ItemAt(newPosition);
            _syncing = false;
        }

        void OnCurrentItemChanged(object oldItem, object newItem)
        {
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(oldItem, newItem));
            if (_syncing) return;
            _syncing = true;
            var index = IndexOf(newItem);
            if (index >= 0) Position = index;
            _syncing = false;
        }
    }
}
