/*
 * Holds a place name and its area as two bindable strings. Each setter raises PropertyChanged
 * through BaseViewModel.SetProperty only when the value actually changes.
 */
namespace DorteTec.Views.Models
{
    public class CapoluogoViewModel : BaseViewModel
    {
        private string localita;
        public string Localita
        {
            get => localita;
            set => SetProperty(ref localita, value);
        }

        private string area;
        public string Area
        {
            get => area;
            set => SetProperty(ref area, value);
        }
    }
}
