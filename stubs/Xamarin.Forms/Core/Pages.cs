// Stand-in for Xamarin.Forms' pages: Page (title, toolbar items, appearing/disappearing, back button, alerts, action
// sheets and prompts answered by the host), ContentPage, NavigationPage (stack, attached bar properties, TitleView),
// TabbedPage, and MenuItem/ToolbarItem.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsDestructive { get; set; }

        public event EventHandler Clicked;

        // The user activated the item.
        public void Activate()
        {
            if (!IsEnabled) return;
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; IconImageSource = icon; Order = order; Priority = priority;
            if (activated != null) Clicked += (s, e) => activated();
        }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    public class Page : VisualElement, IElementConfiguration<Page>
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        readonly PlatformConfigurationRegistry<Page> _platformConfigurations;
        bool _hasAppeared;

        public Page()
        {
            _platformConfigurations = new PlatformConfigurationRegistry<Page>(this);
            var items = new ObservableCollection<ToolbarItem>();
            items.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ToolbarItem i in e.OldItems) RemoveOwned(i);
                if (e.NewItems != null) foreach (ToolbarItem i in e.NewItems) AddOwned(i);
            };
            ToolbarItems = items;
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }

        // True while the page is on screen (between Appearing and Disappearing).
        public bool HasAppeared => _hasAppeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);

        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            (this as IPageContainer)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            (this as IPageContainer)?.CurrentPage?.SendDisappearing();
            _hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        // Hardware back: a modal page pops itself unless a subclass handles it.
        protected virtual bool OnBackButtonPressed()
        {
            var app = Parent as Application;
            if (app == null || this == app.MainPage) return false;
            if (app.ModalStack.Contains(this)) app.PopModal(this);
            return true;
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel)
            => PlatformHost.ShowDialog(new PendingDialog(DialogKind.Alert, this, title, message, null, cancel, null, new[] { cancel }));

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await PlatformHost.ShowDialog(new PendingDialog(DialogKind.Alert, this, title, message, accept, cancel, null,
                new[] { accept, cancel }.Where(b => b != null).ToArray()));
            return accept != null && string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var all = new List<string>();
            if (destruction != null) all.Add(destruction);
            if (buttons != null) all.AddRange(buttons.Where(b => b != null));
            if (cancel != null) all.Add(cancel);
            var answer = await PlatformHost.ShowDialog(new PendingDialog(DialogKind.ActionSheet, this, title, null, null, cancel, destruction, all));
            return answer ?? cancel;
        }

        public async Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
            string placeholder = null, int maxLength = -1, Keyboard keyboard = default, string initialValue = "")
        {
            var dialog = new PendingDialog(DialogKind.Prompt, this, title, message, accept, cancel, null, new[] { accept, cancel })
            { Placeholder = placeholder, MaxLength = maxLength, Keyboard = keyboard ?? Keyboard.Default, InitialValue = initialValue };
            var answer = await PlatformHost.ShowDialog(dialog);
            if (answer == null || (cancel != null && answer == cancel)) return null;
            return maxLength >= 0 && answer.Length > maxLength ? answer.Substring(0, maxLength) : answer;
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => _platformConfigurations.On<T>();
    }

    public interface IPageContainer
    {
        Page CurrentPage { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((Element)b).ReplaceChild((Element)o, (Element)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IReadOnlyList<Element> LogicalChildren => Content == null ? new Element[0] : new Element[] { Content };
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page; }
        public Page Page { get; }
    }

    public class NavigationPage : Page, IPageContainer
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleIconImageSourceProperty = BindableProperty.CreateAttached("TitleIconImageSource", typeof(ImageSource), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) => { if (b is Element e) { e.RemoveOwned((Element)o); e.AddOwned((Element)n); } });
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { PushPage(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => _stack.Count == 0 ? null : _stack[_stack.Count - 1];
        public Page RootPage => _stack.Count == 0 ? null : _stack[0];
        internal IReadOnlyList<Page> Stack => _stack;
        public override IReadOnlyList<Element> LogicalChildren => _stack;

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (_stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            _stack.Add(page);
            OnChildAdded(page);
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var previous = CurrentPage;
            PushPage(page);
            if (HasAppeared) { previous?.SendDisappearing(); page.SendAppearing(); }
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            RemoveTop();
            if (HasAppeared) { page.SendDisappearing(); CurrentPage.SendAppearing(); }
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        void RemoveTop()
        {
            var page = CurrentPage;
            _stack.RemoveAt(_stack.Count - 1);
            OnChildRemoved(page, _stack.Count);
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.CompletedTask;
            var top = CurrentPage;
            if (HasAppeared) top.SendDisappearing();
            while (_stack.Count > 1) RemoveTop();
            if (HasAppeared) CurrentPage.SendAppearing();
            PoppedToRoot?.Invoke(this, new NavigationEventArgs(CurrentPage));
            return Task.CompletedTask;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            int index = _stack.IndexOf(before);
            if (index < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (_stack.Contains(page)) throw new ArgumentException("Cannot insert page which is already in the navigation stack");
            _stack.Insert(index, page);
            OnChildAdded(page);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage && _stack.Count > 1) { PopAsync(false); return; }
            if (page == RootPage && _stack.Count == 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            if (_stack.Remove(page)) OnChildRemoved(page, 0);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (_stack.Count > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }
    }

    public abstract class MultiPage<T> : Page, IPageContainer where T : Page
    {
        readonly ElementCollection<T> _children;
        T _current;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this, c => { OnChildAdded(c); if (_current == null) CurrentPage = c; },
                (c, i) => { OnChildRemoved(c, i); if (_current == c) CurrentPage = _children.Count > 0 ? _children[0] : null; });
        }

        public IList<T> Children => _children;
        public override IReadOnlyList<Element> LogicalChildren => _children;
        Page IPageContainer.CurrentPage => _current;

        // Setting it selects a tab (the host does this when the user taps one).
        public T CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                var old = _current;
                OnPropertyChanging();
                _current = value;
                if (HasAppeared) { old?.SendDisappearing(); value?.SendAppearing(); }
                OnPropertyChanged();
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CurrentPageChanged;
        protected virtual void OnCurrentPageChanged() { }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            return base.OnBackButtonPressed();
        }
    }

    [ContentProperty(nameof(Children))]
    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }
}
