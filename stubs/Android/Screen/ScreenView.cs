// Stand-in for what the device's display shows: the top page's visible elements as text lines, and the targets a command can reach.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Android.Device
{
    /// <summary>One printed line: an element (or tab, pin, list item) with what a command can match it by.</summary>
    sealed class Node
    {
        public string Indent, Type, Name, Text, Placeholder, State;
        public object Target;            // Element, map marker, or the tab's page
        public TabbedPage Tabs;          // set for a tab
        public Element ItemsView;        // the list or carousel the line belongs to, with its item
        public object Item;

        public string Line()
        {
            var line = new StringBuilder(Indent).Append(Type);
            if (!string.IsNullOrEmpty(Name)) line.Append(" #").Append(Name);
            if (Text != null) line.Append(" \"").Append(Text).Append('"');
            if (!string.IsNullOrEmpty(Placeholder)) line.Append(" (").Append(Placeholder).Append(')');
            if (State != null) line.Append(' ').Append(State);
            return line.ToString();
        }

        public bool Matches(string target, bool exact)
        {
            if (exact) return target == Name || target == Text || target == Placeholder;
            return new[] { Name, Text, Placeholder }.Any(s => s != null && s.Contains(target, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Walks the top page (modal stack, else navigation stack, else the current tab) into <see cref="Node"/>s, on the main thread.</summary>
    sealed class ScreenView
    {
        public readonly List<Node> Nodes = new List<Node>();
        public readonly List<string> Lines = new List<string>();
        bool itemStart;

        public static ScreenView Read()
        {
            var view = new ScreenView();
            var main = Application.Current?.MainPage;
            if (main == null) { view.Lines.Add("== (no page)"); return view; }
            var modal = main.Navigation.ModalStack;
            Page page = modal.Count > 0 ? modal[modal.Count - 1] : main;
            TabbedPage tabs = null;
            while (true)
            {
                if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                else if (page is TabbedPage tabbed && tabbed.CurrentPage != null) { tabs = tabbed; page = tabbed.CurrentPage; }
                else break;
            }
            view.Lines.Add("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : $" \"{Flat(page.Title)}\""));
            if (tabs != null)
            {
                var titles = new List<string>();
                foreach (var child in tabs.Children)
                {
                    titles.Add(child.Title + (child == tabs.CurrentPage ? "*" : ""));
                    view.Nodes.Add(new Node { Type = "Tab", Text = child.Title, Target = child, Tabs = tabs });
                }
                view.Lines.Add("  tabs: " + string.Join(" | ", titles));
            }
            if (NavigationPage.GetTitleView(page) is View title) view.Walk(title, "  ", null, null);
            view.Walk(page, "  ", null, null);
            return view;
        }

        void Add(Node node)
        {
            Nodes.Add(node);
            Lines.Add(node.Line());
        }

        /// <summary>Pre-order walk: a shown element is a line, its children one level deeper; hidden elements hide their subtree.</summary>
        void Walk(Element element, string indent, Element itemsView, object item)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            var node = Describe(element);
            if (node != null)
            {
                node.Indent = itemStart ? indent.Substring(0, indent.Length - 2) + "- " : indent;
                itemStart = false;
                node.Target = element;
                node.ItemsView = itemsView;
                node.Item = item;
                Add(node);
                indent = new string(' ', indent.Length + 2);
            }
            switch (element)
            {
                case ListView list:
                    foreach (var child in element.LogicalChildren)
                    {
                        if (child is Cell cell) WalkItem(cell, (cell as ViewCell)?.View, cell.BindingContext, list, indent);
                        else Walk(child, indent, itemsView, item);
                    }
                    return;
                case ItemsView items:
                    var views = items.ItemViews;
                    foreach (var child in element.LogicalChildren)
                    {
                        if (views.Contains(child)) WalkItem(child, child, child.BindingContext, items, indent);
                        else Walk(child, indent, itemsView, item);
                    }
                    return;
                case Map map:
                    // The map's renderer, made when the map is first shown, draws its pins as markers: those are shown and tapped.
                    var renderer = (global::Xamarin.Forms.Maps.Android.MapRenderer)global::Xamarin.Forms.Platform.Android.Platform.GetRenderer(map);
                    foreach (var marker in renderer.Markers)
                        Add(new Node { Indent = indent + "- ", Type = "Pin", Text = Flat(marker.Value.Label), Placeholder = marker.Value.Address, Target = marker.Key, ItemsView = map, Item = renderer.GoogleMap });
                    return;
            }
            foreach (var child in element.LogicalChildren) Walk(child, indent, itemsView, item);
        }

        /// <summary>A list or carousel item: its first line starts with "- ", the next ones line up under it.</summary>
        void WalkItem(Element holder, Element view, object item, Element itemsView, string indent)
        {
            item ??= holder;
            int before = Nodes.Count;
            if (view != null)
            {
                itemStart = true;
                Walk(view, indent + "  ", itemsView, item);
                itemStart = false;
            }
            if (Nodes.Count == before)
                Add(new Node { Indent = indent + "- ", Type = "Item", Text = Flat(item as string ?? item.GetType().Name), Target = holder, ItemsView = itemsView, Item = item });
        }

        /// <summary>The line of an element that shows text, an image name or takes input; null for the others (layouts and decorations).</summary>
        static Node Describe(Element element)
        {
            var node = new Node { Type = element.GetType().Name, Name = NameOf(element) };
            switch (element)
            {
                case Label label:
                    node.Text = Flat(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    if (string.IsNullOrEmpty(node.Text)) return null;
                    break;
                case Button button: node.Text = Flat(button.Text); break;
                case Image image: node.Text = ImageName(image.Source); break;
                case Entry entry:
                    node.Text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : Flat(entry.Text ?? "");
                    node.Placeholder = entry.Placeholder;
                    break;
                case InputView input: node.Text = Flat(input.Text ?? ""); node.Placeholder = input.Placeholder; break;
                case Picker picker:
                    node.Text = Flat(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "");
                    node.Placeholder = picker.Title;
                    break;
                case DatePicker date: node.Text = date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                case TimePicker time: node.Text = time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture); break;
                case CheckBox check: node.State = check.IsChecked ? "[x]" : "[ ]"; break;
                case ItemsView _: case ListView _: case Map _: break;
                case View view:
                    // A control of a plugin or of the app's own: its Text, else its image Source.
                    var properties = view.GetType().GetProperties();
                    if (properties.FirstOrDefault(p => p.Name == "Text" && p.PropertyType == typeof(string))?.GetValue(view) is string text) node.Text = Flat(text);
                    else if (properties.FirstOrDefault(p => p.Name == "Source" && typeof(ImageSource).IsAssignableFrom(p.PropertyType))?.GetValue(view) is ImageSource source) node.Text = ImageName(source);
                    else if (!view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return null;
                    break;
                default: return null;
            }
            return node;
        }

        public static string NameOf(Element element) => !string.IsNullOrEmpty(element.StyleId) ? element.StyleId : element.AutomationId;

        static string ImageName(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => null,
            _ => source.GetType().Name,
        };

        /// <summary>One line; icon-font glyphs (private use characters) as \uXXXX.</summary>
        static string Flat(string text) => text == null ? null
            : string.Concat(text.Replace("\r", "").Replace("\n", "\\n").Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"\\u{(int)c:X4}" : c.ToString()));
    }
}
