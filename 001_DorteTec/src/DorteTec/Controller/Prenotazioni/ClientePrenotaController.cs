/*
 * Runs the page where a customer books at a venue. It loads the venue's slots that have not yet
 * ended, groups them by start time into calendar events, and lets the user fill in a booking form
 * for a chosen slot. SelectedSlotPrenotazione resolves the slot from ids held in labels beside the
 * tapped button and stores it, with its info slot, in currentSlot and currentInfoSlot. Prenota
 * validates the form against those and saves a RichiestaPrenotazione. A loader, the main calendar
 * layout and the booking form are switched so that only one is visible.
 */
using System;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model.Prenotazioni;
using Xamarin.Forms;
using System.Threading.Tasks;
using DorteTec.Views;
using System.Collections.Generic;
using DorteTec.Utils.Extensions;
using DorteTec.Views.Models;
using System.Linq;
using DorteTec.Models;
using Xamarin.Plugin.Calendar.Models;

namespace DorteTec.Controller.Prenotazioni
{
    public class ClientePrenotaController : IClientePrenotaController
    {
        private ClientePrenotaPage _view;

        /// <summary>
        /// Info slots passed to Init; each SlotPrenotazione links to one of them through
        /// IdInfoSlotPrenotazione.
        /// </summary>
        private List<InfoSlotPrenotazione> _allInfoSlotPrenotazioni;
        /// <summary>
        /// The venue's slots whose TimestampFine was after the moment Init queried them.
        /// </summary>
        private List<SlotPrenotazione> _allSlotPrenotazioni;
        private InfoSlotPrenotazioneViewModel currentInfoSlot;
        private SlotPrenotazioneViewModel currentSlot;

        /// <summary>
        /// Calendar events keyed by slot start DateTime, each holding a list of
        /// SlotPrenotazioneViewModel; InitSlots rebuilds them.
        /// </summary>
        public Xamarin.Plugin.Calendar.Models.EventCollection Events { get; set; } 
        private string _nomeLocale;
        public ClientePrenotaController(ClientePrenotaPage view)
        {
            _view = view;
        }

        /// <summary>
        /// Attaches the Back and confirm handlers on each call, so it must run once. If loading
        /// fails, it shows an error and the main layout, leaving the calendar neither set up nor
        /// given events.
        /// </summary>
        public async void Init(string idLocale, string nomeLocale, List<InfoSlotPrenotazione> allInfoSlotPrenotazione)
        {
            Load();
            _view.TopToolbar.indietroButton.Clicked += Back;
            _view.TopToolbar.menu.IsVisible = false;

            _allInfoSlotPrenotazioni = allInfoSlotPrenotazione;
            
            try
            {
                await Task.Run(() =>
                {
                    long now = DateTime.Now.GetTimestamp();
                    _allSlotPrenotazioni = DorteTecModel.Instance.DBPrenotazioni.GetAllSlotPrenotazione(idLocale).Where(x => x.TimestampFine > now).ToList();
                });
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Resources.Lang.Error, Resources.Lang.Error, "Ok");
                ToMainLayout();
                return;
            }

            _nomeLocale = nomeLocale;
            DateTime now2 = DateTime.Now;

            _view.calendario.Day = now2.Day;
            _view.calendario.Month = now2.Month;
            _view.calendario.Year = now2.Year;
            // The calendar opens on today's date with Italian culture and a two-week layout.
            _view.calendario.Culture = new System.Globalization.CultureInfo("it-IT");
            _view.calendario.CalendarLayout = Xamarin.Plugin.Calendar.Enums.WeekLayout.TwoWeek;
            _view.confermaPrenotazioneButton.Clicked += Prenota;

            InitSlots();
            ToMainLayout();
        }
        /// <summary>
        /// Builds the event map by walking the info slots and, for each, its own slots, so a slot
        /// whose info slot id matches no info slot is left out. Slots sharing the exact same start
        /// instant share a key: two slots both starting at 20:00 on the same day yield one key with
        /// a two-item list.
        /// </summary>
        private void InitSlots()
        {
            Events = new Xamarin.Plugin.Calendar.Models.EventCollection();
            foreach(InfoSlotPrenotazione infoSlot in _allInfoSlotPrenotazioni)
            {
                foreach(SlotPrenotazione slot in _allSlotPrenotazioni.Where(x=>x.IdInfoSlotPrenotazione == infoSlot.IdInfoSlotPrenotazione).ToList())
                {
                    DateTime key = slot.TimestampInizio.GetDateTime();

                    if (Events.ContainsKey(key))
                    {
                        System.Collections.ICollection found;
                        // Copies the found collection into a new list, adds the new view model,
                        // then removes and re-adds the key, so the stored value is replaced rather
                        // than grown in place.
                        if(Events.TryGetValue(key,out found))
                        {
                            List<SlotPrenotazioneViewModel> limits = new List<SlotPrenotazioneViewModel>();
                            foreach(Object l in found)
                            {
                                limits.Add((SlotPrenotazioneViewModel)l);
                            }
                            limits.Add(slot.ToViewModel());
                            Events.Remove(key);
                            Events.Add(key, limits);

                        }

                        
                    }
                    else
                    {
                        Events.Add(key, new List<SlotPrenotazioneViewModel>() { slot.ToViewModel() });
                    }
                    
                }
            }
            _view.calendario.Events = Events;
        }

        /// <summary>
        /// Called with the tapped slot button, whose parent StackLayout must hold the info slot id
        /// label at child index 1 and the slot id label at index 2. Any failure, such as a wrong
        /// cast or a missing calendar date, shows an error and returns to the main layout.
        /// </summary>
        public async void SelectedSlotPrenotazione(Button sender)
        {
            Load();
            try
            {
                StackLayout buttonLayout = (StackLayout)sender.Parent;
                string idInfoSlotPrenotazione = ((Label)buttonLayout.Children[1]).Text;
                string idSlotPrenotazione = ((Label)buttonLayout.Children[2]).Text;


                currentSlot = _allSlotPrenotazioni.Find(x => x.IdInfoSlotPrenotazione == idInfoSlotPrenotazione && x.IdSlotPrenotazione == idSlotPrenotazione).ToViewModel();
                currentInfoSlot = _allInfoSlotPrenotazioni.Find(x => x.IdInfoSlotPrenotazione == currentSlot.IdInfoSlotPrenotazione).ToViewModel(_allSlotPrenotazioni);

                // Reads the calendar's selected date, so a date must be selected or reading Value
                // throws.
                _view.dataSelectedLabel.Text = _view.calendario.SelectedDate.Value.ToString("dd/MM");
                _view.giornoSelectedLabel.Text = currentInfoSlot.Giorno;
                _view.orarioInizioLabel.Text = currentInfoSlot.OrarioInizio;
                _view.orarioFineLabel.Text = currentInfoSlot.OrarioFine;

                DateTime dateTime = currentSlot.TimestampInizio.GetDateTime();
                // The picker starts at the slot's start time of day, seconds included.
                _view.orarioPicker.Time = new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
                _view.nomeEntry.Text = DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente;
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Resources.Lang.Error,"", "Ok");
                ToMainLayout();
                return;
            }

            ToPrenotaLayout();
        }

        /// <summary>
        /// Validates and saves a booking request for the stored slot. A missing name or seat count,
        /// or an out-of-range time, returns to the form. A confirmed save, a declined confirmation,
        /// an exception (for example non-numeric seats in int.Parse) or no stored slot all end on
        /// the main layout.
        /// </summary>
        private async void Prenota(object sender, EventArgs e)
        {
            Load();
            try
            {
                if (currentInfoSlot != null && currentSlot != null)
                {
                    if (string.IsNullOrWhiteSpace(_view.nomeEntry.Text) || string.IsNullOrWhiteSpace(_view.postiEntry.Text))
                    {
                        await _view.DisplayAlert(Resources.Lang.Error,Resources.Lang.MissingInfoError,"Ok");
                        ToPrenotaLayout();
                        return;
                    }

                    TimeSpan time = _view.orarioPicker.Time;
                    // TimestampInizio and TimestampFine are read as millisecond counts and turned
                    // into TimeSpans. A picked time before the first or after the second is
                    // rejected; both ends count as valid.
                    if(time < new TimeSpan(0,0,0,0, (int)currentInfoSlot.TimestampInizio) || time > new TimeSpan(0, 0, 0, 0, (int)currentInfoSlot.TimestampFine))
                    {
                        await _view.DisplayAlert(Resources.Lang.Error, "Orario della prenotazione fuori dai limiti del locale :(", "Ok");
                        ToPrenotaLayout();
                        return;
                    }

                    int posti = int.Parse(_view.postiEntry.Text);
                    // The request id is the current UTC timestamp, stored as text.
                    long idPrenotazione = DateTime.UtcNow.GetTimestamp();
                    // TimestampData adds the picked time to the selected date: for a selected date
                    // at midnight and a 19:30 picker, it is that day at 19:30.
                    RichiestaPrenotazione richiesta = new RichiestaPrenotazione()
                    {
                        IdInfoSlotPrenotazione = currentInfoSlot.IdInfoSlotPrenotazione,
                        IdSlotPrenotazione = currentSlot.IdSlotPrenotazione,
                        IdRichiestaPrenotazione = idPrenotazione.ToString(),
                        IdLocale = currentInfoSlot.IdLocale,
                        IdUtente = DorteTecModel.Instance.DBUtenti.CurrentCliente.Id,
                        NomeUtente = _view.nomeEntry.Text,
                        NomeLocale = _nomeLocale,
                        TimestampOrario = time.TotalMilliseconds,
                        TimestampData = _view.calendario.SelectedDate.Value.AddMilliseconds(time.TotalMilliseconds).GetTimestamp(),
                        Posti = posti,
                    };
                    // A blank phone field is stored as "-".
                    if (!string.IsNullOrWhiteSpace(_view.telefonoEntry.Text))
                    {
                        richiesta.Telefono = _view.telefonoEntry.Text;
                    }
                    else
                    {
                        richiesta.Telefono = "-";
                    }

                    // Only the Ok answer saves; choosing Undo skips the save and goes to the main
                    // layout without a message.
                    if(await _view.DisplayAlert(Resources.Lang.Reserve, $"Stai per prenotare per {posti} persone in data {_view.dataSelectedLabel.Text} alle {time}, a nome {_view.nomeEntry.Text}. Confermi?","Ok",Resources.Lang.Undo))
                    {
                        await Task.Run(() =>
                        {
                            DorteTecModel.Instance.DBPrenotazioni.CreateRichiestaPrenotazione(richiesta);
                        });
                        await _view.DisplayAlert(Resources.Lang.Reserve,Resources.Lang.SuccessfulReservation, "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Resources.Lang.Error, Resources.Lang.Error, "Ok");
            }
            ToMainLayout();
        }
        /// <summary>
        /// Each of Load, ToMainLayout and ToPrenotaLayout leaves exactly one of the loader, the
        /// main layout and the booking form visible.
        /// </summary>
        public void Load()
        {
            _view.loaderLayout.IsVisible = true;
            _view.mainLayout.IsVisible = false;
            _view.prenotaLayout.IsVisible = false;
        }

        public void ToMainLayout()
        {
            _view.loaderLayout.IsVisible = false;
            _view.mainLayout.IsVisible = true;
            _view.prenotaLayout.IsVisible = false;
        }

        public void ToPrenotaLayout()
        {
            _view.loaderLayout.IsVisible = false;
            _view.mainLayout.IsVisible = false;
            _view.prenotaLayout.IsVisible = true;
        }


        /// <summary>
        /// From the main layout, Back closes the modal page; from the loader or the booking form,
        /// it returns to the main layout.
        /// </summary>
        public async void Back(object sender, EventArgs e)
        {
            if (_view.mainLayout.IsVisible)
            {
                await _view.Navigation.PopModalAsync();
            }
            else
            {
                ToMainLayout();
            }
        }
    }
}
