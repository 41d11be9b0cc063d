// Stand-in for Xamarin.Forms' controls: Label/Span/FormattedString, Button, Image, Entry, SearchBar, CheckBox,
// Picker, DatePicker, TimePicker, ActivityIndicator and BoxView. The host raises the
// user's actions through the public Send*/On* methods or by setting the input properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // Bindable properties shared by the text controls (as Xamarin.Forms shares them through its element interfaces).
    static class TextProps
    {
        public static readonly BindableProperty TextColor = BindableProperty.Create("TextColor", typeof(Color), typeof(View), Color.Default);
        public static readonly BindableProperty FontSize = BindableProperty.Create("FontSize", typeof(double), typeof(View), -1d);
        public static readonly BindableProperty FontFamily = BindableProperty.Create("FontFamily", typeof(string), typeof(View), null);
        public static readonly BindableProperty FontAttributes = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(View), Forms.FontAttributes.None);
        public static readonly BindableProperty HorizontalTextAlignment = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(View), TextAlignment.Start);
        public static readonly BindableProperty Placeholder = BindableProperty.Create("Placeholder", typeof(string), typeof(View), null);
        public static readonly BindableProperty PlaceholderColor = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(View), Color.Default);
        public static readonly BindableProperty TextDecorations = BindableProperty.Create("TextDecorations", typeof(TextDecorations), typeof(View), Forms.TextDecorations.None);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    /// <summary>
    /// This stub's Label has only the text properties listed here. Xamarin.Forms' Label also has
    /// properties such as LineBreakMode, VerticalTextAlignment and MaxLines, which are not defined
    /// in this stub.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null,
            propertyChanged: (b, o, n) => { if (n != null) b.SetValueCore(FormattedTextProperty, null, SetFlags.None); });
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label), null,
            propertyChanged: (b, o, n) =>
            {
                var label = (Label)b;
                label.RemoveOwned((Element)o);
                label.AddOwned((Element)n);
                if (n != null) label.SetValueCore(TextProperty, null, SetFlags.None);
            });
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;
        public static readonly BindableProperty FontAttributesProperty = TextProps.FontAttributes;
        public static readonly BindableProperty HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignment;
        public static readonly BindableProperty TextDecorationsProperty = TextProps.TextDecorations;
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Label), default(Thickness));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        readonly ObservableCollection<Span> _spans = new ObservableCollection<Span>();

        public FormattedString()
        {
            _spans.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (Span span in e.OldItems) RemoveOwned(span);
                if (e.NewItems != null) foreach (Span span in e.NewItems) AddOwned(span);
                OnPropertyChanged(nameof(Spans));
            };
        }

        public IList<Span> Spans => _spans;
        public override string ToString() => string.Concat(System.Linq.Enumerable.Select(_spans, s => s.Text));
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span), "");
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(Span), Color.Default);
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;
        public static readonly BindableProperty FontAttributesProperty = TextProps.FontAttributes;
        public static readonly BindableProperty TextDecorationsProperty = TextProps.TextDecorations;
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(Span), null,
            propertyChanged: (b, o, n) => { ((Style)o)?.Unapply(b); ((Style)n)?.Apply(b); });

        public Span()
        {
            var gestures = new ObservableCollection<IGestureRecognizer>();
            gestures.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var g in e.OldItems) RemoveOwned(g as Element);
                if (e.NewItems != null) foreach (var g in e.NewItems) AddOwned(g as Element);
            };
            GestureRecognizers = gestures;
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Button), null);
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;
        public static readonly BindableProperty FontAttributesProperty = TextProps.FontAttributes;
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), -1);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Button), default(Thickness));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        public event EventHandler Clicked;

        // The user tapped the button: runs Command (if it can execute) then Clicked.
        public void SendClicked()
        {
            // Xamarin.Forms ignores a tap while IsEnabled is false and keeps IsEnabled in step
            // with the command's CanExecute. This stub never reads IsEnabled and checks CanExecute
            // only at tap time. A command that cannot execute is skipped, but Clicked is still
            // raised.
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter)) command.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }

    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView), Keyboard.Default);
        public static readonly BindableProperty PlaceholderProperty = TextProps.Placeholder;
        public static readonly BindableProperty PlaceholderColorProperty = TextProps.PlaceholderColor;
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;
        public static readonly BindableProperty FontAttributesProperty = TextProps.FontAttributes;
        public static readonly BindableProperty HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignment;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry), false);

        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }

        public event EventHandler Completed;

        // The user pressed the keyboard's return key.
        public void SendCompleted()
        {
            // This stub raises only Completed. Xamarin.Forms' Entry also runs its ReturnCommand
            // when that command can execute, and this stub has no such property.
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SearchBar : InputView
    {
        public event EventHandler SearchButtonPressed;

        // The user pressed the keyboard's search key.
        public void OnSearchButtonPressed()
        {
            // This stub raises only SearchButtonPressed. Xamarin.Forms' SearchBar first runs its
            // SearchCommand, and when that command cannot execute it returns without raising the
            // event. This stub has no SearchCommand.
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Picker), default(string));
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;
        public static readonly BindableProperty FontAttributesProperty = TextProps.FontAttributes;
        public static readonly BindableProperty HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignment;
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker), null,
            propertyChanged: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            coerceValue: (b, v) => { var p = (Picker)b; return p.Items.Count == 0 ? -1 : Math.Max(-1, Math.Min((int)v, p.Items.Count - 1)); },
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

        readonly ObservableCollection<string> _items = new ObservableCollection<string>();
        bool _syncing;

        public Picker()
        {
            _items.CollectionChanged += (s, e) => { if (ItemsSource == null) SelectedIndex = _items.IndexOf(SelectedItem as string); };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        /// <summary>
        /// In this stub, Items stays writable even while ItemsSource is set, and ResetItems
        /// overwrites such edits on the next change of the source. In Xamarin.Forms, Items is
        /// locked while ItemsSource is set, and changing it throws InvalidOperationException.
        /// </summary>
        public IList<string> Items => _items;
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public event EventHandler SelectedIndexChanged;

        void OnItemsSourceChanged(IList oldValue, IList newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNcc) oldNcc.CollectionChanged -= OnItemsSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged newNcc) newNcc.CollectionChanged += OnItemsSourceCollectionChanged;
            ResetItems();
        }

        void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ResetItems();

        void ResetItems()
        {
            if (ItemsSource == null) return;
            var selected = SelectedItem;
            _syncing = true;
            _items.Clear();
            // Each item shows as its ToString text, or as null for a null item. This stub has no
            // ItemDisplayBinding, which Xamarin.Forms uses to choose the shown text.
            foreach (var item in ItemsSource) _items.Add(item?.ToString());
            _syncing = false;
            SelectedIndex = ItemsSource.IndexOf(selected);
        }

        void OnSelectedIndexChanged()
        {
            if (_syncing) return;
            int index = SelectedIndex;
            _syncing = true;
            SelectedItem = index < 0 ? null : ItemsSource != null ? ItemsSource[index] : _items[index];
            _syncing = false;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnSelectedItemChanged(object item)
        {
            if (_syncing) return;
            SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(item) : _items.IndexOf(item as string);
        }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// Only MinimumDate bounds the date in this stub, so 1899-12-31 is coerced to 1900-01-01.
        /// Xamarin.Forms also has MaximumDate, with a default of 2100-12-31, and clamps Date to it;
        /// this stub does not.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), default(DateTime), BindingMode.TwoWay,
            coerceValue: (b, v) => { var p = (DatePicker)b; var d = ((DateTime)v).Date; return d < p.MinimumDate ? p.MinimumDate : d; },
            defaultValueCreator: b => DateTime.Today);
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(DatePicker), new DateTime(1900, 1, 1));
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(DatePicker), "d");
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    }

    public class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimePicker), TimeSpan.Zero, BindingMode.TwoWay,
            validateValue: (b, v) => ((TimeSpan)v).TotalHours < 24 && (TimeSpan)v >= TimeSpan.Zero);
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(TimePicker), "t");
        public static readonly BindableProperty TextColorProperty = TextProps.TextColor;
        public static readonly BindableProperty FontSizeProperty = TextProps.FontSize;
        public static readonly BindableProperty FontFamilyProperty = TextProps.FontFamily;

        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator), false);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ActivityIndicator), Color.Default);
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BoxView), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(BoxView), default(CornerRadius));
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}
