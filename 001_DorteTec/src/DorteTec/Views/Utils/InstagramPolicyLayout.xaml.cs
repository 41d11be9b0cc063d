/*
 * A layout whose two event handlers open fixed web pages through Xamarin.Essentials Launcher,
 * ignoring any exception the launch throws.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstagramPolicyLayout : StackLayout
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the paired XAML.
        /// </summary>
        public InstagramPolicyLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Async void so it matches the event handler signature; OpenAsync passes the address to
        /// the platform's default handler.
        /// </summary>
        private async void LineeGuida(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://about.instagram.com/it-it/safety");
            }
            catch(Exception)
            {
            }
        }

        private async void Norme(object sender, EventArgs e)
        {
            try
            {
                // The fragment after the address asks the browser to scroll to a quoted passage.
                await Launcher.OpenAsync("https://www.iap.it/codice-e-altre-fonti/il-codice/#:~:text=Il%20Codice%20di%20Autodisciplina%20ha,alla%20sua%20influenza%20sul%20consumatore");
            }
            catch(Exception)
            {
            }
        }
    }
}
