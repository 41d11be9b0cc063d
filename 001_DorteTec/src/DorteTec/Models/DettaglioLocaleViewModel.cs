/*
 * Collects everything a detail view shows about one venue: descriptive strings (name, categories,
 * cuisines, price range, address parts, phone, Instagram), one list of PastoViewModel for each
 * weekday, and lists of menu strings, stories, story sets and images. The scalar properties are
 * plain SetProperty wrappers. The collection properties are ObservableCollections, so a bound list
 * reacts in two ways: through PropertyChanged when the whole collection is replaced, and through
 * the collection's own change events when items are added or removed. Until a setter runs, each
 * collection property returns null.
 */
using System.Collections.ObjectModel;

namespace DorteTec.Views.Models
{
    public class DettaglioLocaleViewModel : BaseViewModel
    {
        string _immagine;
        public string Immagine
        {
            get => _immagine;
            set => SetProperty(ref _immagine, value);
        }

        string _nome;
        public string Nome
        {
            get => _nome;
            set => SetProperty(ref _nome, value);
        }

        /// <summary>
        /// A single string, not a list, so several categories must already be joined into one value
        /// by whoever sets it. The same holds for TipiCucina.
        /// </summary>
        string _categorieAttivita;
        public string CategorieAttivita
        {
            get => _categorieAttivita;
            set => SetProperty(ref _categorieAttivita, value);
        }

        string _tipiCucina;
        public string TipiCucina
        {
            get => _tipiCucina;
            set => SetProperty(ref _tipiCucina, value);
        }

        string _fasciaPrezzo;
        public string FasciaPrezzo
        {
            get => _fasciaPrezzo;
            set => SetProperty(ref _fasciaPrezzo, value);
        }

        /// <summary>
        /// Via and Indirizzo are separate fields, and nothing here derives one from the other, so
        /// each must be set on its own.
        /// </summary>
        string _via;
        public string Via
        {
            get => _via;
            set => SetProperty(ref _via, value);
        }

        string _indirizzo;
        public string Indirizzo
        {
            get => _indirizzo;
            set => SetProperty(ref _indirizzo, value);
        }

        string _localita;
        public string Localita
        {
            get => _localita;
            set => SetProperty(ref _localita, value);
        }

        string _quartiere;
        public string Quartiere
        {
            get => _quartiere;
            set => SetProperty(ref _quartiere, value);
        }

        string _nazione;
        public string Nazione
        {
            get => _nazione;
            set => SetProperty(ref _nazione, value);
        }

        string _area;
        public string Area
        {
            get => _area;
            set => SetProperty(ref _area, value);
        }

        string _telefono;
        public string Telefono
        {
            get => _telefono;
            set => SetProperty(ref _telefono, value);
        }

        string _instagram;
        public string Instagram
        {
            get => _instagram;
            set => SetProperty(ref _instagram, value);
        }

        /// <summary>
        /// Monday's meal entries; the six other weekday properties below follow the same pattern.
        /// </summary>
        ObservableCollection<PastoViewModel> _pastiLunedi;
        public ObservableCollection<PastoViewModel> PastiLunedi
        {
            get => _pastiLunedi;
            set
            {
                // When the field is still null, an empty collection is put in it, but SetProperty
                // then stores the assigned value, so the property ends up holding exactly what was
                // assigned, including null. Because the field is no longer null at that point,
                // even a first assignment of null counts as a change and raises PropertyChanged.
                if(_pastiLunedi == null)
                {
                    _pastiLunedi = new ObservableCollection<PastoViewModel>();
                }

                // Equality is by reference here. Assigning the same collection instance again
                // raises nothing, while a different instance with identical items does raise
                // PropertyChanged.
                SetProperty(ref _pastiLunedi, value);
            }
        }

        ObservableCollection<PastoViewModel> _pastiMartedi;
        public ObservableCollection<PastoViewModel> PastiMartedi
        {
            get => _pastiMartedi;
            set
            {
                if (_pastiMartedi == null)
                {
                    _pastiMartedi = new ObservableCollection<PastoViewModel>();
                }

                SetProperty(ref _pastiMartedi, value);
            }
        }

        ObservableCollection<PastoViewModel> _pastiMercoledi;
        public ObservableCollection<PastoViewModel> PastiMercoledi
        {
            get => _pastiMercoledi;
            set
            {
                if (_pastiMercoledi == null)
                {
                    _pastiMercoledi = new ObservableCollection<PastoViewModel>();
                }

                SetProperty(ref _pastiMercoledi, value);
            }
        }

        ObservableCollection<PastoViewModel> _pastiGiovedi;
        public ObservableCollection<PastoViewModel> PastiGiovedi
        {
            get => _pastiGiovedi;
            set
            {
                if (_pastiGiovedi == null)
                {
                    _pastiGiovedi = new ObservableCollection<PastoViewModel>();
                }

                SetProperty(ref _pastiGiovedi, value);
            }
        }

        ObservableCollection<PastoViewModel> _pastiVenerdi;
        public ObservableCollection<PastoViewModel> PastiVenerdi
        {
            get => _pastiVenerdi;
            set
            {
                if (_pastiVenerdi == null)
                {
                    _pastiVenerdi = new ObservableCollection<PastoViewModel>();
                }

                SetProperty(ref _pastiVenerdi, value);
            }
        }

        ObservableCollection<PastoViewModel> _pastiSabato;
        public ObservableCollection<PastoViewModel> PastiSabato
        {
            get => _pastiSabato;
            set
            {
                if (_pastiSabato == null)
                {
                    _pastiSabato = new ObservableCollection<PastoViewModel>();
                }

                SetProperty(ref _pastiSabato, value);
            }
        }

        ObservableCollection<PastoViewModel> _pastiDomenica;
        public ObservableCollection<PastoViewModel> PastiDomenica
        {
            get => _pastiDomenica;
            set
            {
                if (_pastiDomenica == null)
                {
                    _pastiDomenica = new ObservableCollection<PastoViewModel>();
                }

                SetProperty(ref _pastiDomenica, value);
            }
        }

        /// <summary>
        /// Menu entries are immutable strings rather than view models, so changing one means
        /// replacing the item in the collection for a bound view to see it.
        /// </summary>
        ObservableCollection<string> _menu;
        public ObservableCollection<string> Menu
        {
            get => _menu;
            set
            {
                if(_menu == null)
                {
                    _menu = new ObservableCollection<string>();
                }

                SetProperty(ref _menu, value);
            }
        }

        /// <summary>
        /// Stories held as a flat list of StoriaViewModel; StorieSet below keeps StorieSetViewModel
        /// items in a separate collection.
        /// </summary>
        ObservableCollection<StoriaViewModel> _storie;
        public ObservableCollection<StoriaViewModel> Storie
        {
            get => _storie;
            set
            {
                if(_storie == null)
                {
                    _storie = new ObservableCollection<StoriaViewModel>();
                }

                SetProperty(ref _storie, value);
            }
        }
        
        ObservableCollection<StorieSetViewModel> _storieSet;
        public ObservableCollection<StorieSetViewModel> StorieSet
        {
            get => _storieSet;
            set
            {
                if (_storie == null)
                {
                    _storie = new ObservableCollection<StoriaViewModel>();
                }

                SetProperty(ref _storieSet, value);
            }
        }

        /// <summary>
        /// Images held as FirebaseImageViewModel items, each pairing an Id with an image string.
        /// </summary>
        ObservableCollection<FirebaseImageViewModel> _immagini;
        public ObservableCollection<FirebaseImageViewModel> Immagini
        {
            get => _immagini;
            set
            {
                if (_immagini == null)
                {
                    _immagini = new ObservableCollection<FirebaseImageViewModel>();
                }

                SetProperty(ref _immagini, value);
            }
        }
    }
}
