/*
 * Drives the side menu. It hides the toolbar menu, wires the back button to the view's Back, and
 * opens the profile, coupon, tutorial and report pages. InitByRistoratore also hides the coupon
 * section, and its flag is passed to ProfilePage and SegnalazioniPage.
 */
using DorteTec.Models;
using DorteTec.Views;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class SideMenuController : Interfaces.ISideMenuController
    {
        SideMenu View;
        bool isRistoratore;

        public SideMenuController(SideMenu view)
        {
            View = view;
        }

        public void InitByCliente()
        {
            isRistoratore = false;
            Init();
        }

        public void InitByRistoratore()
        {
            isRistoratore = true;
            // The coupon section stays visible for clients only.
            View.CouponStackLayout.IsVisible = false;
            View.CouponSeparator.IsVisible = false;
            Init();
        }

        public void Init()
        {
            View.TopToolbar.title.Text = "";
            View.TopToolbar.indietroButton.Clicked += View.Back;
            View.TopToolbar.menu.IsVisible = false;
        }

        public async void Coupon()
        {
            await View.Navigation.PushModalAsync(new NavigationPage(
                new ClienteCouponPage()));
        }

        public async void Profile()
        {
            await View.Navigation.PushModalAsync(new NavigationPage(
                new ProfilePage(isRistoratore)));
        }

        public async void Tutorial()
        {
            // Unlike the other pages, the tutorial is pushed onto the current navigation stack
            // rather than shown modally.
            await View.Navigation.PushAsync(new ClienteTutorialPage(false));
        }

        public async void Segnalazione()
        {
            await View.Navigation.PushModalAsync(new NavigationPage(
                new SegnalazioniPage(isRistoratore)));
        }
    }
}
