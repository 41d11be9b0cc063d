/*
 * Bindable pair of a venue's ID and name, used for venues listed for validation.
 */
namespace DorteTec.Views.Models
{
    public class ToValidateLocaleViewModel : BaseViewModel
    {
        private string idLocale;
        public string IdLocale
        {
            get => idLocale;
            set => SetProperty(ref idLocale, value);
        }

        private string nomeLocale;
        public string NomeLocale
        {
            get => nomeLocale;
            set => SetProperty(ref nomeLocale, value);
        }

    }
}
