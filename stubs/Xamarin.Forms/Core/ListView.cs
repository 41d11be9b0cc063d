// Stand-in for Xamarin.Forms' ListView and cells: one cell per item from the ItemTemplate (a ViewCell),
// following INotifyCollectionChanged; selection and ItemSelected raised by the host's SendItemTapped.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    /// <summary>
    /// ListView hands CreateCell and Refresh to an ItemRealizer, and setting ItemsSource or
    /// ItemTemplate passes the current source to it again. Refresh copies the realizer's cells into
    /// the list that LogicalChildren returns, and reading LogicalChildren touches the realizer's
    /// Items first. SelectedItem's change callback raises ItemSelected with the item's position,
    /// found by walking ItemsSource, or -1.
    /// </summary>
    public abstract class Cell : Element { }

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
                ReplaceChild(_view, value);
                _view = value;
                OnPropertyChanged();
            }
        }

        public override IReadOnlyList<Element> LogicalChildren => _view == null ? new Element[0] : new Element[] { _view };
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
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);

        readonly ItemRealizer<Cell> _cells;
        List<Element> _logical = new List<Element>();

        public ListView() { _cells = new ItemRealizer<Cell>(this, CreateCell, Refresh); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        // One cell per item (BindingContext = the item).
        public override IReadOnlyList<Element> LogicalChildren { get { _ = _cells.Items; return _logical; } }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        // The user tapped the row showing `item`: selection (ItemSelected).
        public void SendItemTapped(object item)
        {
            // Xamarin.Forms also raises ItemTapped for every tap, even with SelectionMode None;
            // this stub has no ItemTapped, so a tap only sets SelectedItem.
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
        }

        int IndexOf(object item)
        {
            int i = 0;
            if (ItemsSource != null) foreach (var x in ItemsSource) { if (Equals(x, item)) return i; i++; }
            return -1;
        }

        void Rebuild() => _cells.SetSource(ItemsSource);

        // A ViewCell from the template (a bare view is wrapped in one); with no template, a cell showing nothing.
        Cell CreateCell(object item)
        {
            // With no ItemTemplate, Xamarin.Forms makes a TextCell showing the item's ToString();
            // this stub instead gives a ViewCell whose View is null.
            var content = ItemTemplate?.CreateContent();
            var cell = content as Cell ?? new ViewCell { View = content as View };
            cell.BindingContext = item;
            return cell;
        }

        void Refresh()
        {
            _logical = new List<Element>(_cells.Items);
            OnPropertyChanged(nameof(LogicalChildren));
        }
    }
}
