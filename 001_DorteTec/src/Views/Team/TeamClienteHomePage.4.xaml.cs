/*
 * Exposes the page's selected day as a short date string, read from the view model and set by
 * moving to that date without animation.
 */
using DorteTec.ViewModels.ClienteCardDetalhe;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        private ClienteHomePageViewModel _VM { get => (ClienteHomePageViewModel)BindingContext; }

        public string SelectedDay
        {
            // The string follows the current culture's short date pattern.
            get => _VM.SelectedDay.Date.ToShortDateString();
            set => GoToSelectedDateNoAnimation(value);
        }
    }
}
