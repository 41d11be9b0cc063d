/*
 * Client home page that, each time it appears, warns about a missing location service or
 * permission and starts an image carousel, and that opens a vendor store popup when a restaurant
 * in either list is tapped. The carousel is driven by a loop that advances a shared index every
 * four seconds and posts each image change to the main thread. The _carouselRunning flag links
 * StartCarousel, the loop and OnDisappearing, which clears it so the loop exits after its current
 * delay.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; // Necessário para Debug.WriteLine
using DorteTec.Helpers;
using DorteTec.Services;
using DorteTec.Views.Base;
using DorteTec.Views.Components;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Popups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        // Carrossel simples: URLs
        private readonly List<string> _tips = new List<string>()
        {
            "https://placehold.co/800x480?text=DorteTec+Dica+1&font=roboto",
            "https://placehold.co/800x480?text=Promo+da+Semana&font=montserrat",
            "https://placehold.co/800x480?text=Campanha+Aniversario&font=oswald",
            "https://placehold.co/800x480?text=Destaques+em+SEMOB&font=raleway"
        };
        /// <summary>
        /// Index into _tips of the image shown. It is kept across appearances, so the carousel
        /// resumes where it stopped.
        /// </summary>
        private int _tipIndex = 0;
        /// <summary>
        /// Set by StartCarousel and cleared by OnDisappearing. The loop checks it before and after
        /// each delay.
        /// </summary>
        private bool _carouselRunning = false;

        public TeamClienteHomePage()
        {
            InitializeComponent();

            // Verificação de Null para o GeolocationService.
            // Isso evita que o app trave se o serviço não for injetado corretamente.
            var geolocationService = DIService.Resolve<IGeolocationService>();
            // The service is resolved again in CheckLocationPermissionAndNotify, so a null here
            // only skips setting the GPS exception handler.
            if (geolocationService != null)
            {
                geolocationService.OnGPSException = Launch.CloseApp;
            }
            else
            {
                // Se o serviço falhar, registramos o erro mas não fechamos o app.
                // Isso permite que o usuário use o app mesmo sem localização automática.
                Debug.WriteLine("[CRITICAL WARNING] IGeolocationService is NULL in TeamClienteHomePage. GPS disabled.");
            }

            // Both lists share OpenRestaurant. A tapped item that is not a RestaurantHomeModel
            // becomes null and is ignored there.
            DestaquesList.ItemTapped += DestaquesList_ItemTapped;
            SemobList.ItemTapped += SemobList_ItemTapped;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The alerts in the permission check are not awaited, so the carousel starts at once,
            // even while an alert is showing.
            CheckLocationPermissionAndNotify();
            StartCarousel();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _carouselRunning = false;
        }

        private void CheckLocationPermissionAndNotify()
        {
            var geolocationService = DIService.Resolve<IGeolocationService>();
            if (geolocationService == null)
            {
                Application.Current?.MainPage?.DisplayAlert("GPS indisponível", "Serviço de localização não está disponível no momento.", "Ok");
                return;
            }

            var hasLocationPermission = geolocationService.HasLocationPermission();
            if (hasLocationPermission == false)
            {
                Application.Current?.MainPage?.DisplayAlert("Ative o GPS", "Precisamos da sua localização para buscar os restaurantes mais próximos!", "OK");
            }
        }

        /// <summary>
        /// These handlers are async void because the ItemTapped delegate returns void.
        /// </summary>
        private async void DestaquesList_ItemTapped(object sender, ItemTappedEventArgs e) => await OpenRestaurant(e.Item as RestaurantHomeModel);
        private async void SemobList_ItemTapped(object sender, ItemTappedEventArgs e) => await OpenRestaurant(e.Item as RestaurantHomeModel);

        private async System.Threading.Tasks.Task OpenRestaurant(RestaurantHomeModel item)
        {
            if (item is null)
                return;

            // When offline, the connection alert is shown instead of the popup, and nothing is
            // awaited.
            if (DataManager.DeviceIsOnline() == false)
                App.MainPageInstance?.ViewModel.ShowNoConnectionAlert();
            else
                await PopupService.DisplayPopup(new VendorStorePopUp(item.RestInfo));
        }

        // ============= Carrossel =============
        private void StartCarousel()
        {
            // Keeps a second loop from starting while the flag is still set.
            if (_carouselRunning) return;
            _carouselRunning = true;
            // Primeira imagem imediatamente
            ShowTip(_tipIndex);
            // The task is discarded so that OnAppearing does not wait on the loop, which runs
            // until the flag is cleared.
            _ = RunCarouselLoop();
        }

        private async System.Threading.Tasks.Task RunCarouselLoop()
        {
            // simples: troca a cada 4s
            while (_carouselRunning)
            {
                await System.Threading.Tasks.Task.Delay(4000);
                // Checked again after the delay, so a page hidden during the wait does not switch
                // the image.
                if (!_carouselRunning)
                    break;

                // Wraps around the list: with four tips, index 3 becomes (3 + 1) % 4 = 0.
                _tipIndex = (_tipIndex + 1) % _tips.Count;
                // Posting through MainThread keeps the image update on the UI thread, wherever the
                // loop's continuation runs.
                MainThread.BeginInvokeOnMainThread(() => ShowTip(_tipIndex));
            }
        }

        private void ShowTip(int idx)
        {
            // Verificação extra para garantir que o XAML carregou os elementos antes de tentar animar
            if (TipImage == null) return;

            TipImage.Opacity = 1;
            // new Uri parses the stored string and throws if an entry is not a valid absolute URI.
            TipImage.Source = ImageSource.FromUri(new Uri(_tips[idx]));

            TipImage.FadeTo(1, 1000);
        }
    }
}
