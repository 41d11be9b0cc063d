// Stand-in for Xamarin.Forms' ListView and cells: one cell per item from the ItemTemplate (ViewCell/TextCell),
// following INotifyCollectionChanged; selection, ItemSelected/ItemTapped raised by the host's SendItemTapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();

        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected internal virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);
        public void ForceUpdateSize() { }
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                if (_view == value) return;
                OnPropertyChanging();
                ReplaceChild(_view, value);
                _view = value;
                OnPropertyChanged();
            }
        }

        public override IReadOnlyList<Element> LogicalChildren => _view == null ? new Element[0] : new Element[] { _view };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TextCell), Color.Default);
        public static readonly BindableProperty DetailColorProperty = BindableProperty.Create(nameof(DetailColor), typeof(Color), typeof(TextCell), Color.Default);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TextCell), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TextCell), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color DetailColor { get => (Color)GetValue(DetailColorProperty); set => SetValue(DetailColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        protected internal override void OnTapped()
        {
            base.OnTapped();
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    [Flags] public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Refresh());
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Refresh());
        public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView), false,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView), null);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);

        readonly ItemRealizer<Cell> _cells;
        List<Element> _logical = new List<Element>();

        public ListView() { _cells = new ItemRealizer<Cell>(this, CreateCell, Refresh); }
        public ListView(ListViewCachingStrategy strategy) : this() { CachingStrategy = strategy; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        // One cell per item (BindingContext = the item).
        public IReadOnlyList<Cell> Cells => _cells.Items;
        public override IReadOnlyList<Element> LogicalChildren { get { _ = _cells.Items; return _logical; } }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler Refreshing;

        public void BeginRefresh() { IsRefreshing = true; Refreshing?.Invoke(this, EventArgs.Empty); RefreshCommand?.Execute(null); }
        public void EndRefresh() => IsRefreshing = false;
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

        // The user tapped the row showing `item`: selection (ItemSelected), the cell's Tapped, then ItemTapped.
        public void SendItemTapped(object item)
        {
            if (!IsEnabled) return;
            int index = IndexOf(item);
            Cell cell = null;
            foreach (var c in _cells.Items) if (Equals(c.BindingContext, item)) { cell = c; break; }
            if (cell != null && !cell.IsEnabled) return;
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            cell?.OnTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(GroupOf(item), item, index));
        }

        int IndexOf(object item)
        {
            int i = 0;
            foreach (var x in Items()) { if (Equals(x, item)) return i; i++; }
            return -1;
        }

        object GroupOf(object item)
        {
            if (!IsGroupingEnabled || ItemsSource == null) return null;
            foreach (var group in ItemsSource)
                if (group is IEnumerable items) foreach (var x in items) if (Equals(x, item)) return group;
            return null;
        }

        IEnumerable<object> Items()
        {
            if (ItemsSource == null) yield break;
            foreach (var x in ItemsSource)
            {
                if (IsGroupingEnabled && x is IEnumerable group && !(x is string)) { foreach (var y in group) yield return y; }
                else yield return x;
            }
        }

        void Rebuild()
        {
            if (!IsGroupingEnabled) { _cells.SetSource(ItemsSource); return; }
            var flat = new List<object>();
            if (ItemsSource != null)
                foreach (var group in ItemsSource)
                {
                    flat.Add(new GroupHeader(group));
                    if (group is IEnumerable items) foreach (var x in items) flat.Add(x);
                }
            _cells.SetSource(flat);
        }

        sealed class GroupHeader
        {
            public GroupHeader(object group) { Group = group; }
            public object Group { get; }
        }

        Cell CreateCell(object item)
        {
            object content;
            if (item is GroupHeader header)
            {
                item = header.Group;
                content = GroupHeaderTemplate?.For(item, this)?.CreateContent() ?? new TextCell { Text = item?.ToString() };
            }
            else content = ItemTemplate?.For(item, this)?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : new TextCell { Text = item?.ToString() });
            cell.BindingContext = item;
            return cell;
        }

        View _header, _footer;

        void Refresh()
        {
            var list = new List<Element>();
            _header = Decoration(Header, _header);
            if (_header != null) list.Add(_header);
            list.AddRange(_cells.Items);
            _footer = Decoration(Footer, _footer);
            if (_footer != null) list.Add(_footer);
            _logical = list;
            OnPropertyChanged(nameof(LogicalChildren));
        }

        View Decoration(object value, View current)
        {
            if (value == null) return null;
            if (value is View v) { if (v.Parent != this) v.Parent = this; return v; }
            if (current is Label l && l.Text == value.ToString()) return current;
            return new Label { Text = value.ToString(), Parent = this };
        }
    }
}
