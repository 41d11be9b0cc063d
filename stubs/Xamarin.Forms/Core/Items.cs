// Stand-in for Xamarin.Forms' templated item views: DataTemplate/DataTemplateSelector, CollectionView and CarouselView
// (one view per item from the template, following INotifyCollectionChanged; header, footer, empty view, groups,
// selection) and IndicatorView with the items layouts.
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
        protected ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }
        internal ElementTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        internal Func<object> LoadTemplate { get; set; }
    }

    public class DataTemplate : ElementTemplate
    {
        readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();

        public DataTemplate() { }
        public DataTemplate(Type type) : base(type) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }

        public IDictionary<BindableProperty, BindingBase> Bindings => _bindings;
        public IDictionary<BindableProperty, object> Values => _values;

        public void SetBinding(BindableProperty property, BindingBase binding) { _values.Remove(property); _bindings[property] = binding; }
        public void SetValue(BindableProperty property, object value) { _bindings.Remove(property); _values[property] = value; }

        public object CreateContent()
        {
            if (this is DataTemplateSelector) throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            var content = LoadTemplate?.Invoke();
            if (content is BindableObject bindable)
            {
                foreach (var pair in _values) bindable.SetValue(pair.Key, pair.Value);
                foreach (var pair in _bindings) bindable.SetBinding(pair.Key, pair.Value);
            }
            return content;
        }

        // The template to use for one item: a selector picks it, otherwise this one.
        internal DataTemplate For(object item, BindableObject container)
            => this is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : this;
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return template;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum SnapPointsType { None, Mandatory, MandatorySingle }
    public enum SnapPointsAlignment { Start, Center, End }
    public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }
    public enum SelectionMode { None, Single, Multiple }
    public enum ItemsUpdatingScrollMode { KeepItemsInView, KeepScrollOffset, KeepLastItemInView }

    public interface IItemsLayout { }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        public static readonly BindableProperty SnapPointsAlignmentProperty = BindableProperty.Create(nameof(SnapPointsAlignment), typeof(SnapPointsAlignment), typeof(ItemsLayout), SnapPointsAlignment.Start);
        public static readonly BindableProperty SnapPointsTypeProperty = BindableProperty.Create(nameof(SnapPointsType), typeof(SnapPointsType), typeof(ItemsLayout), SnapPointsType.None);

        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }

        public ItemsLayoutOrientation Orientation { get; set; }
        public SnapPointsAlignment SnapPointsAlignment { get => (SnapPointsAlignment)GetValue(SnapPointsAlignmentProperty); set => SetValue(SnapPointsAlignmentProperty, value); }
        public SnapPointsType SnapPointsType { get => (SnapPointsType)GetValue(SnapPointsTypeProperty); set => SetValue(SnapPointsTypeProperty, value); }

        // "VerticalList", "HorizontalList", "VerticalGrid, 2", "HorizontalGrid, 3".
        internal static IItemsLayout Parse(string text)
        {
            var parts = text.Split(',');
            var name = parts[0].Trim();
            int span = parts.Length > 1 ? int.Parse(parts[1].Trim()) : 1;
            switch (name)
            {
                case "VerticalList": return LinearItemsLayout.Vertical;
                case "HorizontalList": return LinearItemsLayout.Horizontal;
                case "VerticalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Vertical);
                case "HorizontalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Horizontal);
                default: return null;
            }
        }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(LinearItemsLayout), 0d);
        public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }

        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public static readonly IItemsLayout CarouselDefault = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
        { SnapPointsType = SnapPointsType.MandatorySingle, SnapPointsAlignment = SnapPointsAlignment.Center };
    }

    public class GridItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty VerticalItemSpacingProperty = BindableProperty.Create(nameof(VerticalItemSpacing), typeof(double), typeof(GridItemsLayout), 0d);
        public static readonly BindableProperty HorizontalItemSpacingProperty = BindableProperty.Create(nameof(HorizontalItemSpacing), typeof(double), typeof(GridItemsLayout), 0d);

        public GridItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }

        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
        public double VerticalItemSpacing { get => (double)GetValue(VerticalItemSpacingProperty); set => SetValue(VerticalItemSpacingProperty, value); }
        public double HorizontalItemSpacing { get => (double)GetValue(HorizontalItemSpacingProperty); set => SetValue(HorizontalItemSpacingProperty, value); }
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

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realizer.Invalidate());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Refresh());
        public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.Create(nameof(EmptyViewTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Refresh());
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty ItemsUpdatingScrollModeProperty = BindableProperty.Create(nameof(ItemsUpdatingScrollMode), typeof(ItemsUpdatingScrollMode), typeof(ItemsView), ItemsUpdatingScrollMode.KeepItemsInView);

        internal readonly ItemRealizer<View> Realizer;
        List<Element> _logical = new List<Element>();

        protected ItemsView() { Realizer = new ItemRealizer<View>(this, CreateItemView, Refresh); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ItemsUpdatingScrollMode ItemsUpdatingScrollMode { get => (ItemsUpdatingScrollMode)GetValue(ItemsUpdatingScrollModeProperty); set => SetValue(ItemsUpdatingScrollModeProperty, value); }

        // One view per item (BindingContext = the item); for grouped sources the group headers/footers are among them.
        public IReadOnlyList<View> ItemViews => Realizer.Items;
        public override IReadOnlyList<Element> LogicalChildren { get { _ = Realizer.Items; return _logical; } }

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler RemainingItemsThresholdReached;

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => Scrolled?.Invoke(this, new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = index, CenterItemIndex = index, LastVisibleItemIndex = index });

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => ScrollTo(IndexOf(item), -1, position, animate);

        public void SendRemainingItemsThresholdReached() => RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);

        // The user tapped an item (selection for CollectionView, current item for CarouselView).
        public virtual void SendItemTapped(object item) { }

        internal int IndexOf(object item)
        {
            int i = 0;
            if (ItemsSource != null) foreach (var x in ItemsSource) { if (Equals(x, item)) return i; i++; }
            return -1;
        }

        protected virtual void OnItemsSourceChanged() => Realizer.SetSource(ItemsSource);

        internal virtual View CreateItemView(object item)
        {
            var view = TemplatedView(ItemTemplate, item);
            view.BindingContext = item;
            return view;
        }

        internal View TemplatedView(DataTemplate template, object item)
        {
            var content = template?.For(item, this)?.CreateContent();
            if (content is ViewCell cell) content = cell.View;
            return content as View ?? new Label { Text = item?.ToString() };
        }

        // Views around the items (header, footer...) come from the subclasses.
        internal virtual IEnumerable<Element> Decorate(IEnumerable<Element> items) => items;

        internal void Refresh()
        {
            var items = new List<Element>(Realizer.Items);
            if (items.Count == 0 && (EmptyView != null || EmptyViewTemplate != null)) items.Add(EmptyViewElement());
            _logical = new List<Element>(Decorate(items));
            OnPropertyChanged(nameof(LogicalChildren));
        }

        View _emptyView;

        View EmptyViewElement()
        {
            if (EmptyView is View v) { if (v.Parent != this) v.Parent = this; return v; }
            if (_emptyView == null || _emptyView.BindingContext != EmptyView)
            {
                _emptyView = EmptyViewTemplate != null ? TemplatedView(EmptyViewTemplate, EmptyView) : new Label { Text = EmptyView?.ToString() };
                _emptyView.BindingContext = EmptyView;
                _emptyView.Parent = this;
            }
            return _emptyView;
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class CollectionView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(CollectionView), null,
            propertyChanged: (b, o, n) => ((CollectionView)b).Refresh());
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(CollectionView), null,
            propertyChanged: (b, o, n) => ((CollectionView)b).Refresh());
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(CollectionView), null);
        public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(CollectionView), null);
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(CollectionView), LinearItemsLayout.Vertical);
        public static readonly BindableProperty ItemSizingStrategyProperty = BindableProperty.Create(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), typeof(CollectionView), ItemSizingStrategy.MeasureAllItems);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(CollectionView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CollectionView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CollectionView)b).OnSelectionChanged(o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n }));
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(CollectionView), null, BindingMode.OneWay,
            defaultValueCreator: b => new List<object>());
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(CollectionView), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(CollectionView), null);
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(CollectionView), false,
            propertyChanged: (b, o, n) => ((CollectionView)b).OnItemsSourceChanged());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(CollectionView), null);
        public static readonly BindableProperty GroupFooterTemplateProperty = BindableProperty.Create(nameof(GroupFooterTemplate), typeof(DataTemplate), typeof(CollectionView), null);

        View _header, _footer;

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<object> SelectedItems { get => (IList<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate GroupFooterTemplate { get => (DataTemplate)GetValue(GroupFooterTemplateProperty); set => SetValue(GroupFooterTemplateProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public override void SendItemTapped(object item)
        {
            if (!IsEnabled) return;
            if (SelectionMode == SelectionMode.Single) SelectedItem = item;
            else if (SelectionMode == SelectionMode.Multiple)
            {
                var previous = new List<object>(SelectedItems);
                if (!SelectedItems.Remove(item)) SelectedItems.Add(item);
                OnSelectionChanged(previous, new List<object>(SelectedItems));
            }
        }

        void OnSelectionChanged(IReadOnlyList<object> previous, IReadOnlyList<object> current)
        {
            var command = SelectionChangedCommand;
            if (command != null && command.CanExecute(SelectionChangedCommandParameter)) command.Execute(SelectionChangedCommandParameter);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
        }

        readonly List<INotifyCollectionChanged> _groupSources = new List<INotifyCollectionChanged>();

        protected override void OnItemsSourceChanged()
        {
            foreach (var ncc in _groupSources) ncc.CollectionChanged -= OnGroupsChanged;
            _groupSources.Clear();
            if (!IsGrouped || ItemsSource == null) { base.OnItemsSourceChanged(); return; }
            // Flatten the groups: header, items, footer of each group; any change in them rebuilds.
            var flat = new List<object>();
            if (ItemsSource is INotifyCollectionChanged outer) _groupSources.Add(outer);
            foreach (var group in ItemsSource)
            {
                flat.Add(new GroupMarker(group, true));
                if (group is INotifyCollectionChanged inner) _groupSources.Add(inner);
                if (group is IEnumerable items) foreach (var item in items) flat.Add(item);
                if (GroupFooterTemplate != null) flat.Add(new GroupMarker(group, false));
            }
            foreach (var ncc in _groupSources) ncc.CollectionChanged += OnGroupsChanged;
            Realizer.SetSource(flat);
        }

        void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e) => OnItemsSourceChanged();

        sealed class GroupMarker
        {
            public GroupMarker(object group, bool header) { Group = group; Header = header; }
            public object Group { get; }
            public bool Header { get; }
        }

        internal override View CreateItemView(object item)
        {
            if (!(item is GroupMarker marker)) return base.CreateItemView(item);
            var view = TemplatedView(marker.Header ? GroupHeaderTemplate : GroupFooterTemplate, marker.Group);
            view.BindingContext = marker.Group;
            return view;
        }

        internal override IEnumerable<Element> Decorate(IEnumerable<Element> items)
        {
            _header = Decoration(Header, HeaderTemplate, _header);
            if (_header != null) yield return _header;
            foreach (var item in items) yield return item;
            _footer = Decoration(Footer, FooterTemplate, _footer);
            if (_footer != null) yield return _footer;
        }

        View Decoration(object value, DataTemplate template, View current)
        {
            if (value == null) return null;
            if (value is View v) { if (v.Parent != this) v.Parent = this; return v; }
            if (current != null && current.BindingContext == value) return current;
            var view = template != null ? TemplatedView(template, value) : new Label { Text = value.ToString() };
            view.BindingContext = value;
            view.Parent = this;
            return view;
        }
    }

    public class CurrentItemChangedEventArgs : EventArgs
    {
        public CurrentItemChangedEventArgs(object previousItem, object currentItem) { PreviousItem = previousItem; CurrentItem = currentItem; }
        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int previousPosition, int currentPosition) { PreviousPosition = previousPosition; CurrentPosition = currentPosition; }
        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(o, n));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty PeekAreaInsetsProperty = BindableProperty.Create(nameof(PeekAreaInsets), typeof(Thickness), typeof(CarouselView), default(Thickness));
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { SnapPointsType = SnapPointsType.MandatorySingle, SnapPointsAlignment = SnapPointsAlignment.Center });
        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).SyncIndicator());

        bool _syncing;

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public Thickness PeekAreaInsets { get => (Thickness)GetValue(PeekAreaInsetsProperty); set => SetValue(PeekAreaInsetsProperty, value); }
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public IndicatorView IndicatorView { get => (IndicatorView)GetValue(IndicatorViewProperty); set => SetValue(IndicatorViewProperty, value); }

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public override void SendItemTapped(object item) { if (IsEnabled) CurrentItem = item; }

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
            SyncIndicator();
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
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(oldPosition, newPosition));
            if (_syncing) return;
            _syncing = true;
            CurrentItem = ItemAt(newPosition);
            _syncing = false;
            SyncIndicator();
        }

        void OnCurrentItemChanged(object oldItem, object newItem)
        {
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(oldItem, newItem));
            if (_syncing) return;
            _syncing = true;
            var index = IndexOf(newItem);
            if (index >= 0) Position = index;
            _syncing = false;
            SyncIndicator();
        }

        void SyncIndicator()
        {
            if (IndicatorView == null) return;
            IndicatorView.ItemsSource = ItemsSource;
            IndicatorView.Position = Position;
        }
    }

    public enum IndicatorShape { Circle, Square }

    public class IndicatorView : View
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0, BindingMode.TwoWay);
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(IndicatorView), 0);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(IndicatorView), null,
            propertyChanged: (b, o, n) => { int c = 0; if (n is IEnumerable e) foreach (var _ in e) c++; ((IndicatorView)b).Count = c; });
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty IndicatorSizeProperty = BindableProperty.Create(nameof(IndicatorSize), typeof(double), typeof(IndicatorView), 6d);
        public static readonly BindableProperty IndicatorsShapeProperty = BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorShape), typeof(IndicatorView), IndicatorShape.Circle);

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
        public double IndicatorSize { get => (double)GetValue(IndicatorSizeProperty); set => SetValue(IndicatorSizeProperty, value); }
        public IndicatorShape IndicatorsShape { get => (IndicatorShape)GetValue(IndicatorsShapeProperty); set => SetValue(IndicatorsShapeProperty, value); }
    }
}
