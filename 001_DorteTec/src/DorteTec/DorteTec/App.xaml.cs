/*
 * Starts the app: hooks Firebase push-notification events, shows the introduction page and, when
 * settings record a logged-in user, asks the login controller to download images. Received and
 * opened notifications both go through one handler, which writes their action value to debug
 * output.
 */
using Plugin.FirebasePushNotification;
using DorteTec.Controller.Interfaces;
using DorteTec.Model;
using System;
using System.Diagnostics;
using Xamarin.Forms;

namespace DorteTec
{
    public partial class App : Application
    {
        public App()
        {

            CrossFirebasePushNotification.Current.OnTokenRefresh += OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived += OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened += OnNotificationOpened;

            InitializeComponent();

            MainPage = new Views.IntroductionPage();

            // The download runs only when a logged-in state is stored; the introduction page is
            // shown either way.
            if (Settings.IsUsrLoggedIn)
            {
                IUserLoginController.DownloadImages();
            }
        }

        private void OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            var parameters = e.Data;
            HandleNotificationData(parameters);
        }

        private void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            var parameters = e.Data;
            HandleNotificationData(parameters);
        }

        private void OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            var token = e.Token;
        }

        /// <summary>
        /// Both notification paths end here. When the data has no action key, only a fixed debug
        /// line is written, so such a notification has no other effect.
        /// </summary>
        private void HandleNotificationData(System.Collections.Generic.IDictionary<string, object> parameters)
        {
            string action = null;

            if (parameters.ContainsKey(NotificationParameters.Action))
            {
                action = parameters[NotificationParameters.Action].ToString();
                Debug.WriteLine(action);
            }
            else
            {
                Debug.WriteLine("Custom ciao 123");
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            System.Diagnostics.Debug.WriteLine("Starting");
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            System.Diagnostics.Debug.WriteLine("Sleeping");
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            System.Diagnostics.Debug.WriteLine("Resuming");
        }
    }
}
