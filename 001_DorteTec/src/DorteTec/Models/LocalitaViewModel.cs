/*
 * Bindable name, country, area and coordinates of one locality.
 */
namespace DorteTec.Views.Models
{
    public class LocalitaViewModel : BaseViewModel
    {
        /// <summary>
        /// The backing fields are public, so code that writes nome, nazione, area, latitudine or
        /// longitudine directly changes the value without raising PropertyChanged; only writes
        /// through the properties notify.
        /// </summary>
        public string nome;
        public string Nome
        {
            get => nome;
            set => SetProperty(ref nome, value);
        }

        public string nazione;
        public string Nazione
        {
            get => nazione;
            set => SetProperty(ref nazione, value);
        }

        public string area;
        public string Area
        {
            get => area;
            set => SetProperty(ref area, value);
        }

        public double latitudine;
        public double Latitudine
        {
            get => latitudine;
            set => SetProperty(ref latitudine, value);
        }

        public double longitudine;
        public double Longitudine
        {
            get => longitudine;
            set => SetProperty(ref longitudine, value);
        }
    }
}
