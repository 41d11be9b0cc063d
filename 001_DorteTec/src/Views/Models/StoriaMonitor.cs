/*
 * Bindable monitoring view of one story: the story and user IDs, user name, meal type, discount,
 * status, image, time and whether it shows on a profile. Every setter goes through
 * BaseViewModel.SetProperty.
 */
using DorteTec.Database.Model;

namespace DorteTec.Views.Models
{
    public class StoriaMonitor : BaseViewModel
    {
        private string _idStoria;
        public string IdStoria
        {
            get => _idStoria;
            set => SetProperty(ref _idStoria, value);
        }

        private string _idUtente;
        public string IdUtente
        {
            get => _idUtente;
            set => SetProperty(ref _idUtente, value);
        }

        private string _nomeUtente;
        public string NomeUtente
        {
            get => _nomeUtente;
            set => SetProperty(ref _nomeUtente, value);
        }

        /// <summary>
        /// The meal is kept as the TIPO_PASTO enum, while StoriaViewModel stores it as text.
        /// </summary>
        private TIPO_PASTO _tipoPasto;
        public TIPO_PASTO TipoPasto
        {
            get => _tipoPasto;
            set => SetProperty(ref _tipoPasto, value);
        }

        /// <summary>
        /// The discount is text here, unlike the double handled by
        /// DoubleExtensions.StringifySconto.
        /// </summary>
        private string _sconto;
        public string Sconto
        {
            get => _sconto;
            set => SetProperty(ref _sconto, value);
        }

        private string _stato;
        public string Stato
        {
            get => _stato;
            set => SetProperty(ref _stato, value);
        }

        private string _immagine;
        public string Immagine
        {
            get => _immagine;
            set => SetProperty(ref _immagine, value);
        }

        /// <summary>
        /// Timestamp and Orario are stored separately, and neither is computed from the other in
        /// this class.
        /// </summary>
        private long _timestamp;
        public long Timestamp
        {
            get => _timestamp;
            set => SetProperty(ref _timestamp, value);
        }

        private string _orario;
        public string Orario
        {
            get => _orario;
            set => SetProperty(ref _orario, value);
        }

        private bool _isOnProfile;
        public bool IsOnProfile
        {
            get => _isOnProfile;
            set => SetProperty(ref _isOnProfile, value);
        }

    }
}
