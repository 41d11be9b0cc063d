// Stand-in for Xamarin.Forms' pages: Page (title, appearing/disappearing, back button, alerts answered by the host),
// ContentPage, NavigationPage (stack, attached bar properties, TitleView) and TabbedPage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Appearing and disappearing pass from a container page to its current page, and
    /// NavigationPage and MultiPage send them only while they have appeared themselves, so changing
    /// a hidden container's stack or tab raises neither. A back press goes to the current page
    /// first, then pops or falls back to Page, which pops itself off the modal stack if it is on
    /// it. Alerts go to PlatformHost, and accept wins only when the returned text matches it,
    /// ignoring case.
    /// </summary>
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        bool _hasAppeared;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        // True while the page is on screen (between Appearing and Disappearing).
        public bool HasAppeared => _hasAppeared;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            OnAppearing();
            (this as IPageContainer)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            (this as IPageContainer)?.CurrentPage?.SendDisappearing();
            _hasAppeared = false;
            OnDisappearing();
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
            => PlatformHost.ShowDialog(new PendingDialog(title, message, new[] { cancel }));

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await PlatformHost.ShowDialog(new PendingDialog(title, message, new[] { accept, cancel }.Where(b => b != null).ToArray()));
            return accept != null && string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase);
        }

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

    public class NavigationPage : Page, IPageContainer
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) => { if (b is Element e) { e.RemoveOwned((Element)o); e.AddOwned((Element)n); } });
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { PushPage(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Page CurrentPage => _stack.Count == 0 ? null : _stack[_stack.Count - 1];
        public override IReadOnlyList<Element> LogicalChildren => _stack;

        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            // Xamarin.Forms throws this for any page that already has a parent; this stub refuses
            // only a page already on this stack.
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
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            RemoveTop();
            if (HasAppeared) { page.SendDisappearing(); CurrentPage.SendAppearing(); }
            return Task.FromResult(page);
        }

        void RemoveTop()
        {
            var page = CurrentPage;
            _stack.RemoveAt(_stack.Count - 1);
            OnChildRemoved(page, _stack.Count);
            OnPropertyChanged(nameof(CurrentPage));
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

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
    }
}
