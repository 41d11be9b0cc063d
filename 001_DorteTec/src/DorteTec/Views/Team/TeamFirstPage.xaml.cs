/*
 * Chooses which login screen to push modally, wrapped in a NavigationPage, at startup, after
 * logout and after the locale step finishes. Stored credentials go straight to TeamLoginPage.
 * Blank credentials choose TeamLoginPage or AmministratoreLoginPage by AppVersion. Google and
 * Apple sign-in open LoginPage.
 */
using DorteTec.Controller;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Services;
using DorteTec.Views.Interfaces;
using System;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Resources;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamFirstPage : ContentPage, IFirstPage, IInvokable
    {
        /// <summary>
        /// Uses Xamarin.Essentials to report whether the caller is on the UI thread.
        /// </summary>
        public bool IsOnMainThread => MainThread.IsMainThread;

        public TeamFirstPage()
        {
            InitializeComponent();
        }

        public async void Init(string mail, string password)
        {

            // Non-blank mail and password open TeamLoginPage with them. A missing or whitespace
            // value falls through to the version-based choice.
            if
            (
                !string.IsNullOrWhiteSpace(mail) && !string.IsNullOrWhiteSpace(password)
            )
            {
                await Navigation.PushModalAsync(new NavigationPage(new TeamLoginPage(mail, password, false, false)));
            }
            else
            {
                if (DorteTecModel.Instance.AppVersion != AppVersion.Admin)
                {
                    await Navigation.PushModalAsync(new NavigationPage(new TeamLoginPage()));
                }
                else
                {
                    await Navigation.PushModalAsync(new NavigationPage(new AmministratoreLoginPage()));
                }

                // Runs after the login page has been pushed, so the GetLocalization call happens
                // with the login screen already shown.
                if ((int)DorteTecModel.Instance.AppVersion == 0 || DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                {
                    try
                    {
                        await DorteTec.Services.Permissions.GetLocalization();
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(Lang.Error, "", "Ok");
                    }

                }
            }
        }

        /// <summary>
        /// Only the exact strings "Google" and "Apple" are handled. Any other value pushes nothing.
        /// </summary>
        public async void Init(string credentialsType)
        {
            if (credentialsType == "Google")
            {
                await Navigation.PushModalAsync(new NavigationPage(new LoginPage("", "",true,false)));
            }
            else if (credentialsType == "Apple")
            {
                await Navigation.PushModalAsync(new NavigationPage(new LoginPage("", "", false, true)));
            }
        }

        public async void RestartAfterFinishLocale()
        {
            //Se il dizionario contiene le credenziali
            if (Application.Current.Properties.ContainsKey("Mail"))
            {
                // The app's main page is set to this page first, so that Init pushes its modal
                // from the page that is now shown.
                Application.Current.MainPage = this;
                var mail = (string)Application.Current.Properties["Mail"];
                // If no password was saved, this is null, and Init then takes the
                // blank-credentials branch.
                var password = await SecureStorage.GetAsync("Password");
                Init(mail, password);
            }
        }

        public void RestartAfterLogout()
        {
            // A new instance is created, and Init("", "") always reaches the version-based login
            // choice.
            var page = new TeamFirstPage();
            Application.Current.MainPage = page;
            page.Init("", "");
        }
    }
}
