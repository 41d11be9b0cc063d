// Stand-in for Rg.Plugins.Popup: popup pages shown on top of the app (on the application's modal stack).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public bool HasSystemPadding { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();

        /// <summary>A popup is pushed over every page of the app; it leaves when popped, or when the main page changes.</summary>
        class ModalPopupNavigation : IPopupNavigation
        {
            static INavigation Navigation => Application.Current?.MainPage?.Navigation ?? throw new InvalidOperationException("No page to show a popup over.");

            public Task PushAsync(PopupPage page, bool animate = true) => Navigation.PushModalAsync(page, animate);

            public async Task PopAsync(bool animate = true)
            {
                if (!(Application.Current?.ModalStack.LastOrDefault() is PopupPage)) throw new IndexOutOfRangeException("No Page in PopupStack");
                await Navigation.PopModalAsync(animate);
            }

        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
