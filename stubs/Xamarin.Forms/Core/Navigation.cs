// Stand-in for Xamarin.Forms' INavigation as every element sees it: a push goes to the nearest NavigationPage
// (none: the Android error), modal pages to the application-wide modal stack.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Pushes climb Parent links to the nearest NavigationPage, and modal pushes and pops go to
    /// Application.Current; the animated flag is not used.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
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

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? new Page[0];

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App().PopModal());
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => Required().PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { App().PushModal(page); return Task.CompletedTask; }
    }
}
