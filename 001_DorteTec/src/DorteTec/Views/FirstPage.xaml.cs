/*
 * Entry page that sends the user into a modal login flow. If both mail and password are non-blank,
 * Init opens the login page prefilled with them. Otherwise the app version picks the admin or
 * ordinary login page, and location permission is then requested. The restart methods re-enter
 * this flow, either from saved credentials after a locale change or with a fresh page and blank
 * credentials after logout.
 */
using DorteTec.Controller;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Views.Interfaces;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPage : ContentPage, IFirstPage, IInvokable
    {
        public FirstPage()
        {
            InitializeComponent();
        }

        public bool IsOnMainThread => MainThread.IsMainThread;

        public async void Init(string mail, string password)
        {
            // A blank or whitespace-only value in either field counts as no credentials, so the
            // else branch runs.
            if (!string.IsNullOrWhiteSpace(mail) && !string.IsNullOrWhiteSpace(password))
            {
                await Navigation.PushModalAsync(new NavigationPage(new LoginPage(mail, password, false, false)));
            }
            else
            {
                if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                {
                    await Navigation.PushModalAsync(new NavigationPage(new AmministratoreLoginPage()));
                }
                else
                {
                    await Navigation.PushModalAsync(new NavigationPage(new LoginPage()));
                }

                // The permission request runs only after the login page has been pushed, and only
                // for the User and Admin versions.
                if (DorteTecModel.Instance.AppVersion == AppVersion.User || DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                {
                    try
                    {
                        await DorteTec.Services.Permissions.GetLocalization();
                    }
                    catch (Exception e)
                    {
                        await DisplayAlert(Lang.Error, "", "Ok");
                    }
                }
            }
        }

        /// <summary>
        /// Only the exact strings "Google" and "Apple" select a social login page, and any other
        /// value pushes nothing.
        /// </summary>
        public async void Init(string credentialsType)
        {
            if (credentialsType == "Google")
            {
                await Navigation.PushModalAsync(new NavigationPage(new LoginPage("", "", true, false)));
            }
            else if (credentialsType == "Apple")
            {
                await Navigation.PushModalAsync(new NavigationPage(new LoginPage("", "", false, true)));
            }
        }

        public async void RestartAfterFinishLocale()
        {
            // Without a stored "Mail" entry nothing happens and the current main page stays.
            if (Application.Current.Properties.ContainsKey("Mail"))
            {
                Application.Current.MainPage = this;

                var mail = (string)Application.Current.Properties["Mail"];
                var password = await SecureStorage.GetAsync("Password");
                Init(mail, password);
            }
        }

        public void RestartAfterLogout()
        {
            var firstPage = new FirstPage();
            Application.Current.MainPage = firstPage;
            firstPage.Init("", "");
        }
    }
}
