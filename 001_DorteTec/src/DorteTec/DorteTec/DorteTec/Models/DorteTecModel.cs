/*
 * Holds app-wide state that every page shares, through one instance created on first use. That
 * state covers login results, the current user's ids, cached venue and place lists, the device
 * location and the map pins. Each Firebase database wrapper is built on first read over its own
 * FirebaseDB at FirebaseSettings.DBUrl. The place lists are loaded from DBLocalita once and then
 * cached. UpdateLocation fills CurrentLocation, and UpdateMapPins then shows or hides pins taken
 * from Pins according to the map range. UpdateAllCliente and UpdateTimestamp share one timestamp,
 * which decides when the home page localizes again.
 */
using FireAuth;
using Newtonsoft.Json;
using DorteTec.Database.Firebase;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Services;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using DorteTec.Views.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;
namespace DorteTec.Models
{
    public class DorteTecModel
    {
        /// <summary>
        /// Created on the first read of Instance; _lock guards only that creation.
        /// </summary>
        static DorteTecModel _instance = null;
        static object _lock = new object();

        public AppVersion AppVersion;
        public AppType AppType;
        public bool NeedsTutorial;

        public IClienteHomePage HomePage;

        /// <summary>
        /// Time of the last refresh, in GetTimestamp units. UpdateAllCliente compares it with now
        /// minus fifteen minutes.
        /// </summary>
        long _currentUpdateTimestamp;
        /// <summary>
        /// Set true at construction and whenever UpdateAllCliente finds the data stale; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool LocaliNeedsRefresh;

        FireAuth.IAuth _authFirebase;
        public string GoogleLoginError;
        public GoogleLoginStatus GoogleLoginStatus;
        public string AppleLoginID;
        public AppleLoginStatus AppleLoginStatus;

        /// <summary>
        /// Starts empty so that the first read of K loads it.
        /// </summary>
        string _k;
        public string AuthToken, Email;

        DBVersione _DBVersione;
        DBUtentiFirebase _DBUtenti;
        DBCouponFirebase _DBCoupon;
        DBLocaliFirebase _DBLocali;
        DBValidazioneLocale _DBValidazioneLocali;
        List<Locale> _AllLocale;
        List<string> _InEvidenza;
        List<string> _Popolari;
        List<FirebaseEnum> _Pesi;
        List<string> _Preferiti;
        DBLocalitaFirebase _DBLocalita;
        DBStorieFirebase _DBStorie;
        DBSegnalazioni _DBSegnalazioni;
        DBAnalyticsFirebase _DBAnalytics;
        DBPrenotazioniFirebase _DBPrenotazioni;
        DBNotificationsFirebase _DBNotifiche;

        public string Uid;

        /// <summary>
        /// Refreshes only when the last recorded timestamp is more than fifteen minutes old.
        /// Example: with a stamp taken at 10:00, a call at 10:20 finds it older than 10:05, so
        /// HomePage.Localize runs and LocaliNeedsRefresh becomes true; a call at 10:10 only moves
        /// the stamp. HomePage must be assigned before any call that crosses the threshold.
        /// </summary>
        public void UpdateAllCliente()
        {
            var now = DateTime.UtcNow;
            var minusFifteen = now.Subtract(new TimeSpan(0, 15, 0));

            if (_currentUpdateTimestamp < minusFifteen.GetTimestamp())
            {
                HomePage.Localize(null, null);
                LocaliNeedsRefresh = true;
            }

            // The stamp moves on every call, stale or not, so calls less than fifteen minutes
            // apart keep pushing the next refresh further away.
            _currentUpdateTimestamp = now.GetTimestamp();
        }

        public void UpdateAllRistoratore() 
        { 
        }

        /// <summary>
        /// Marks the data as fresh now, which restarts the fifteen-minute window without refreshing
        /// anything.
        /// </summary>
        public void UpdateTimestamp()
        {
            _currentUpdateTimestamp = DateTime.UtcNow.GetTimestamp();
        }

        /// <summary>
        /// Private, so Instance is the only way to get the model. Sets the defaults each session
        /// starts with, including a map zoom of 1.5 and empty pin lists.
        /// </summary>
        private DorteTecModel()
        {
            _k = "";
            HasLocalized = false;
            NeedsTutorial = false;
            _currentUpdateTimestamp = DateTime.UtcNow.GetTimestamp();
            LocaliNeedsRefresh = true;
            GoogleLoginStatus = GoogleLoginStatus.Undefined;
            AppleLoginStatus = AppleLoginStatus.Undefined;
            CurrentZoomMap = 1.5d;
            Pins = new List<Pin>();
            CustomPins = new List<CustomPin>();
        }

        /// <summary>
        /// Double-checked creation. The test outside the lock avoids locking once the instance
        /// exists. The test inside the lock stops two threads that both saw null from each building
        /// a model.
        /// </summary>
        public static DorteTecModel Instance
        {
            get
            {
                if (_instance != null)
                { 
                    return _instance;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new DorteTecModel();
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService on first read and then cached;
        /// assigning a value replaces the resolved implementation.
        /// </summary>
        public FireAuth.IAuth AuthFirebase
        {
            get
            {
                if (_authFirebase == null)
                {
                    _authFirebase = DependencyService.Get<FireAuth.IAuth>();
                }

                return _authFirebase;
            }
            set => _authFirebase = value;
        }

        /// <summary>
        /// When the cached value is null, empty or whitespace, reads it through
        /// DBUtenti.PrendiMarco using the current Uid, so Uid must be set first. A non-blank result
        /// stays cached until it is reassigned.
        /// </summary>
        public string K
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_k))
                {
                    _k = Instance.DBUtenti.PrendiMarco(Uid);
                }

                return _k;
            }
            set => _k = value;
        }

        /// <summary>
        /// This property and the database properties below follow one pattern: the object is
        /// created on first read over a new FirebaseDB at FirebaseSettings.DBUrl and reused
        /// afterwards, and the setter replaces the cached object.
        /// </summary>
        public DBVersione DBVersione
        {
            get
            {
                if (_DBVersione == null)
                {
                    _DBVersione = new DorteTec.Database.Firebase.DBVersione(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBVersione;
            }
            set => _DBVersione = value;
        }

        public DBUtentiFirebase DBUtenti
        {
            get
            {
                if (_DBUtenti == null)
                {
                    _DBUtenti = new DBUtentiFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBUtenti;
            }
            set => _DBUtenti = value;
        }

        public DBCouponFirebase DBCoupon
        {
            get
            {
                if (_DBCoupon == null)
                {
                    _DBCoupon = new DBCouponFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBCoupon;
            }
            set => _DBCoupon = value;
        }

        public DBLocaliFirebase DBLocali
        {
            get
            {
                if (_DBLocali == null)
                {
                    _DBLocali = new DBLocaliFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBLocali;
            }
            set => _DBLocali = value;
        }

        public DBValidazioneLocale DBValidazioneLocali
        {
            get
            {
                if (_DBValidazioneLocali == null)
                {
                    _DBValidazioneLocali = new DBValidazioneLocale(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBValidazioneLocali;
            }
            set => _DBValidazioneLocali = value;
        }

        /// <summary>
        /// This list property and the four after it never return null: a null backing field,
        /// whether initial or assigned, becomes a new empty list on the next read.
        /// </summary>
        public List<Locale> AllLocale
        {
            get
            {
                if (_AllLocale == null)
                {
                    _AllLocale = new List<Locale>();
                }

                return _AllLocale;
            }
            set => _AllLocale = value;
        }

        public List<string> InEvidenza
        {
            get
            {
                if (_InEvidenza == null)
                {
                    _InEvidenza = new List<string>();
                }

                return _InEvidenza;
            }
            set => _InEvidenza = value;
        }

        public List<string> Popolari
        {
            get
            {
                if (_Popolari == null)
                {
                    _Popolari = new List<string>();
                }

                return _Popolari;
            }
            set => _Popolari = value;
        }

        public List<FirebaseEnum> Pesi
        {
            get
            {
                if (_Pesi == null)
                {
                    _Pesi = new List<FirebaseEnum>();
                }

                return _Pesi;
            }
            set => _Pesi = value;
        }

        public List<string> Preferiti
        {
            get
            {
                if (_Preferiti == null)
                {
                    _Preferiti = new List<string>();
                }

                return _Preferiti;
            }
            set => _Preferiti = value;
        }

        public DBLocalitaFirebase DBLocalita
        {
            get
            {
                if (_DBLocalita == null)
                {
                    _DBLocalita = new DBLocalitaFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBLocalita;
            }
            set => _DBLocalita = value;
        }

        public DBStorieFirebase DBStorie
        {
            get
            {
                if (_DBStorie == null)
                {
                    _DBStorie = new DBStorieFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBStorie;
            }
            set => _DBStorie = value;
        }

        public DBSegnalazioni DBSegnalazioni
        {
            get
            {
                if (_DBSegnalazioni == null)
                {
                    _DBSegnalazioni = new DBSegnalazioni(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBSegnalazioni;
            }
            set => _DBSegnalazioni = value;
        }

        public DBAnalyticsFirebase DBAnalytics
        {
            get
            {
                if (_DBAnalytics == null)
                {
                    _DBAnalytics = new DBAnalyticsFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBAnalytics;
            }
            set => _DBAnalytics = value;
        }

        public DBPrenotazioniFirebase DBPrenotazioni
        {
            get
            {
                if (_DBPrenotazioni == null)
                {
                    _DBPrenotazioni = new DBPrenotazioniFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBPrenotazioni;
            }
            set => _DBPrenotazioni = value;
        }

        public DBNotificationsFirebase DBNotifiche
        {
            get
            {
                if (_DBNotifiche == null)
                {
                    _DBNotifiche = new DBNotificationsFirebase(new FirebaseNet.Database.Firebase.FirebaseDB(FirebaseSettings.DBUrl));
                }

                return _DBNotifiche;
            }
            set => _DBNotifiche = value;
        }

        public IFirstPage FirstPage { get; set; }
        public string LoginErrorException { get; set; }

        public Location CurrentLocation;
        public bool HasLocalized;

        List<Localita> _allLocalita;
        /// <summary>
        /// The first read loads every place from DBLocalita.GetAll and caches the list; AllCitta
        /// and AllArea are derived from it.
        /// </summary>
        public List<Localita> AllLocalita
        {
            get
            {
                if (_allLocalita == null)
                {
                    _allLocalita = Instance.DBLocalita.GetAll();
                }

                return _allLocalita;
            }
            set => _allLocalita = value;
        }

        List<string> _allCitta;
        /// <summary>
        /// Built once from AllLocalita. Replacing AllLocalita later does not rebuild it, so assign
        /// null here to have it recomputed on the next read.
        /// </summary>
        public List<string> AllCitta
        {
            get
            {
                if (_allCitta == null)
                {
                    _allCitta = Instance.AllLocalita.GetAllCityNames();
                }

                return _allCitta;
            }
            set => _allCitta = value;
        }

        List<string> _allArea;
        /// <summary>
        /// Cached the same way as AllCitta, but holds province names.
        /// </summary>
        public List<string> AllArea
        {
            get
            {
                if (_allArea == null)
                {
                    _allArea = Instance.AllLocalita.GetAllProvinceNames();
                }

                return _allArea;
            }
            set => _allArea = value;
        }

        List<Capoluogo> _allCapoluoghi;
        /// <summary>
        /// Loaded directly from DBLocalita rather than from AllLocalita, so changes to that list do
        /// not affect it.
        /// </summary>
        public List<Capoluogo> AllCapoluoghi
        {
            get
            {
                if (_allCapoluoghi == null)
                {
                    _allCapoluoghi = Instance.DBLocalita.GetAllCapoluoghi();
                }

                return _allCapoluoghi;
            }
            set => _allCapoluoghi = value;
        }

        /// <summary>
        /// Clears HasLocalized while the lookup runs and sets it true only when Localization
        /// returns a location. On a null result, CurrentLocation takes the coordinates of
        /// DBLocalita.LocalitaBase and the method returns false. Callers still get a usable
        /// position but can tell it is not the device's.
        /// </summary>
        public async Task<bool> UpdateLocation()
        {
            HasLocalized = false;

            CurrentLocation = await Services.Localization.LocalizeYou();

            if (Instance.CurrentLocation == null) 
            {
                var baseLocalita = Instance.DBLocalita.LocalitaBase;
                Instance.CurrentLocation = new Location(baseLocalita.Latitudine, baseLocalita.Longitudine);
                HasLocalized = false;
            }
            else            
            {
                HasLocalized = true;
            }

            // Task.FromResult wraps a value that is already known, so this await returns
            // HasLocalized at once.
            return await Task.FromResult(HasLocalized);
        }

        DorteTec.Database.Firebase.Storage _StorageImmagini;
        /// <summary>
        /// Motore per Firebase Images
        /// </summary>
        public DorteTec.Database.Firebase.Storage StorageImmagini
        {
            // Built on first read with a parameterless constructor and reused until the setter
            // replaces it.
            get
            {
                if (_StorageImmagini == null)
                {
                    _StorageImmagini = new DorteTec.Database.Firebase.Storage();
                }

                return _StorageImmagini;
            }
            set => _StorageImmagini = value;
        }

        /// <summary>
        /// The map that pins are placed on; UpdateMapPins does nothing while it is null.
        /// </summary>
        public Services.CustomMap map;
        public bool IsAutoMoving;
        public double CurrentZoomMap;
        /// <summary>
        /// Every pin available to the map. Each is matched to a CustomPin when its StyleId equals
        /// the CustomPin's IdLocale, and AddPin and RemovePin act only on pins found here.
        /// </summary>
        public List<Pin> Pins;
        public List<CustomPin> CustomPins;

        /// <summary>
        /// Adds or removes map pins by range band, so fewer low-weight pins show as the view
        /// widens. Below 0.4, every missing pin is added and none are removed. From 0.4 to 0.7 the
        /// weight cut is 9 with a cap of 40 pins, and from 0.7 to 1.2 it is 14 with a cap of 70.
        /// From 1.2 upward it is 19 with no cap. A selected pin is always kept or added.
        /// </summary>
        public void UpdateMapPins(double kilometersRange)
        {
            if (CustomPins is null || map is null)
            {
                return;
            }

            // The heaviest pins go first, so they take places under the cap before lighter ones.
            // Example at range 0.5 with 39 pins shown: a missing weight-5 pin is added, making 40,
            // and the next missing weight-5 pin is skipped.
            foreach (var customPin in CustomPins.OrderByDescending(x => x.Peso))
            {
                // Null when this venue is not on the map yet.
                var pin = map.Pins.Where(x => x.StyleId == customPin.IdLocale).FirstOrDefault();

                // A negative range also falls into this band.
                if (kilometersRange < 0.4 && pin == null)
                {
                    AddPin(map, customPin.IdLocale);
                }

                if (kilometersRange >= 0.4 && kilometersRange < 0.7)
                {
                    if (pin == null)
                    {
                        if (customPin.Peso >= 9 || customPin.IsSelected || map.Pins.Count < 40)
                        {
                            AddPin(map, customPin.IdLocale);
                        }
                    }
                    else
                    {
                        // A shown pin is removed only when it is light, unselected and the map is
                        // at or over the cap. Once removals bring the count below 40, no further
                        // pins are removed in this pass.
                        if (customPin.Peso < 9 && !customPin.IsSelected && map.Pins.Count >= 40)
                        {
                            RemovePin(map, customPin.IdLocale);
                        }
                    }
                }

                if (kilometersRange >= 0.7 && kilometersRange < 1.2)
                {
                    if (pin == null)
                    {
                        if (customPin.Peso >= 14 || customPin.IsSelected || map.Pins.Count < 70)
                        {
                            AddPin(map, customPin.IdLocale);
                        }
                    }
                    else
                    {
                        if (customPin.Peso < 14 && !customPin.IsSelected && map.Pins.Count >= 70)
                        {
                            RemovePin(map, customPin.IdLocale);
                        }
                    }
                }

                if (kilometersRange >= 1.2)
                {
                    if (pin == null)
                    {
                        // There is no cap in this band: weight alone decides, and selection
                        // overrides it.
                        if (customPin.Peso >= 19 || customPin.IsSelected)
                        {
                            AddPin(map, customPin.IdLocale);
                        }
                    }
                    else
                    {
                        if (customPin.Peso < 19 && !customPin.IsSelected)
                        {
                            RemovePin(map, customPin.IdLocale);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks the pin up in Pins instead of creating one, so a venue with no prepared Pin is
        /// skipped without notice. It does not check whether the pin is already on the map;
        /// UpdateMapPins makes that check before calling.
        /// </summary>
        private void AddPin(CustomMap map, string id)
        {
            var pin = Pins.Where(x => x.StyleId == id).FirstOrDefault();

            if (pin != null)
            {
                map.Pins.Add(pin);
            }
        }

        /// <summary>
        /// Removes the same Pin object from Pins that AddPin added; nothing happens when the id is
        /// not found.
        /// </summary>
        private void RemovePin(CustomMap map, string id)
        {
            var pin = Pins.Where(x => x.StyleId == id).FirstOrDefault();

            if (pin != null)
            {
                map.Pins.Remove(pin);
            }
        }

        public string NazioneDeepLink { get; set; }
        public string LocalitaDeepLink { get; set; }
        public string IdDeepLink { get; set; }
        public string DeepLink { get; set; }

        public string FCMToken { get; set; }

        /// <summary>
        /// Reads the stored token for the user and writes FCMToken only when it differs and is not
        /// blank, so a missing device token never overwrites the stored one. Returns true in every
        /// case.
        /// </summary>
        public async Task<bool> CheckFCMToken(string userId, bool isRistoratore)
        {
            var actualFCM = DBNotifiche.GetFCMToken(userId, isRistoratore);

            if (actualFCM != FCMToken && !string.IsNullOrWhiteSpace(FCMToken))
            {
                DBNotifiche.UpdateFCMToken(userId, FCMToken, isRistoratore);
            }

            return true;
        }
    }
}
