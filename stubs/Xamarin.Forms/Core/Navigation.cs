// Stand-in for Xamarin.Forms' INavigation as every element sees it: push and pop go to the nearest NavigationPage
// (none: the Android error), modal pages to the application-wide modal stack.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    sealed class ElementNavigation : INavigation
    {
        readonly Element _owner;
        public ElementNavigation(Element owner) { _owner = owner; }

        NavigationPage FindNavigationPage()
        {
            for (var e = _owner; e != null; e = e.Parent)
                if (e is NavigationPage n) return n;
            return null;
        }

        NavigationPage Required() => FindNavigationPage()
            ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        static Application App() => Application.Current ?? throw new InvalidOperationException("No Application is running.");

        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                var nav = FindNavigationPage();
                if (nav != null) return nav.Stack;
                Page top = null;
                for (var e = _owner; e != null; e = e.Parent) if (e is Page p) top = p;
                return top == null ? new Page[0] : new[] { top };
            }
        }

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? new Page[0];

        public void InsertPageBefore(Page page, Page before) => Required().InsertPageBefore(page, before);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Required().PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App().PopModal());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => Required().PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => Required().PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { App().PushModal(page); return Task.CompletedTask; }
        public void RemovePage(Page page) => Required().RemovePage(page);
    }
}
