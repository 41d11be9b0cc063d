/*
 * One discount offer for a meal, made of a discount text, a meal type, the days it applies, a
 * percentage flag and an icon.
 */
namespace DorteTec.Views.Models
{
    public class PastoViewModel : BaseViewModel
    {
        /// <summary>
        /// A public field without notification, so changing Id after binding does not update a
        /// view.
        /// </summary>
        public string Id;

        string _sconto;
        public string Sconto
        {
            get => _sconto;
            set => SetProperty(ref _sconto, value);
        }

        string _tipoPasto;
        public string TipoPasto
        {
            get => _tipoPasto;
            set => SetProperty(ref _tipoPasto, value);
        }

        string _giorni;
        public string Giorni
        {
            get => _giorni;
            set => SetProperty(ref _giorni, value);
        }

        /// <summary>
        /// Sconto is text that is not parsed here; this separate flag records whether it is a
        /// percentage.
        /// </summary>
        bool _isPercentuale;
        public bool IsPercentuale
        {
            get => _isPercentuale;
            set => SetProperty(ref _isPercentuale, value);
        }

        string icon;
        public string Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }
    }
}
