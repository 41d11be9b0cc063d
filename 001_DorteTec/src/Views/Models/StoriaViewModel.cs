/*
 * Bindable display data for one story card. ToStoriaViewModel fills it from a Coupon, and
 * StorieSetViewModel groups up to three of these cards. Every setter goes through
 * BaseViewModel.SetProperty.
 */
namespace DorteTec.Views.Models
{
    public class StoriaViewModel : BaseViewModel
    {
        private string _id;
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private string _idUtente;
        public string IdUtente
        {
            get => _idUtente;
            set => SetProperty(ref _idUtente, value);
        }

        /// <summary>
        /// When the card comes from a coupon, this holds the venue name.
        /// </summary>
        private string _nomeUtente;
        public string NomeUtente
        {
            get => _nomeUtente;
            set => SetProperty(ref _nomeUtente, value);
        }

        private string _immagine;
        public string Immagine
        {
            get => _immagine;
            set => SetProperty(ref _immagine, value);
        }

        /// <summary>
        /// Holds the meal as text, which CouponExtensions fills with the enum's ToString.
        /// </summary>
        private string _tipoPasto;
        public string TipoPasto
        {
            get => _tipoPasto;
            set => SetProperty(ref _tipoPasto, value);
        }

        /// <summary>
        /// Already-formatted text such as "5 Marzo ", produced by LocalizeAndBeautify, not a raw
        /// time.
        /// </summary>
        private string _orario;
        public string Orario
        {
            get => _orario;
            set => SetProperty(ref _orario, value);
        }

        private string _sconto;
        public string Sconto
        {
            get => _sconto;
            set => SetProperty(ref _sconto, value);
        }

        /// <summary>
        /// A glyph string that ToStoriaViewModel chooses by platform.
        /// </summary>
        private string _userIcon;
        public string UserIcon
        {
            get => _userIcon;
            set => SetProperty(ref _userIcon, value);
        }

        private string _pastoIcon;
        public string PastoIcon
        {
            get => _pastoIcon;
            set => SetProperty(ref _pastoIcon, value);
        }

        /// <summary>
        /// Frase and FraseData are fixed text pieces placed around the discount and the date when
        /// the card is shown.
        /// </summary>
        private string _frase;
        public string Frase
        {
            get => _frase;
            set => SetProperty(ref _frase, value);
        }

        private string _fraseData;
        public string FraseData
        {
            get => _fraseData;
            set => SetProperty(ref _fraseData, value);
        }

        /// <summary>
        /// IsDownloadable and IsDownloading start as true and false when built from a coupon.
        /// </summary>
        private bool _isDownloadable;
        public bool IsDownloadable
        {
            get => _isDownloadable;
            set => SetProperty(ref _isDownloadable, value);
        }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }
    }
}
