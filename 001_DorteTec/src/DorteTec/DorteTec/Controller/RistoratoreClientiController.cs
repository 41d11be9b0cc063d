/*
 * Drives a page that lists customer stories for the current locale and lets the user accept,
 * reject, or toggle a story onto the profile. init must run once after construction: it creates
 * the two bound collections, fills them through UpdateLists, and wires every button, list and tap
 * handler. Each action follows the same sequence: Load shows the loader, the stored Storia is
 * changed and saved through DorteTecModel.Instance.DBStorie, UpdateLists rebuilds both collections
 * on the main thread, and ToAllStorie returns to the list view. CurrentStoria, set by a list
 * selection, is the story that the detail view and every action button work on.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using DorteTec.Database.Models;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Services.Interfaces;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using Plugin.Connectivity;
using System.Net.Http;
using System.Threading;

namespace DorteTec.Controller
{
    public class RistoratoreClientiController : IRistoratoreClientiController, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Page whose controls this controller shows, hides and fills; every handler reads and
        /// writes it directly.
        /// </summary>
        RistoratoreClientiPage _view;

        /// <summary>
        /// Stories with Stato Undefined from the last day, holding at most one per user within a
        /// four-hour window; bound to the page's StorieAttive list.
        /// </summary>
        ObservableCollection<StoriaMonitor> StorieAttive;
        /// <summary>
        /// Stories already accepted or rejected, plus any story older than one day that is still
        /// inside the retention window; bound to the page's StorieVerificate list.
        /// </summary>
        ObservableCollection<StoriaMonitor> StorieVerificate;

        /// <summary>
        /// Story picked in either list; null until the first selection, and the accept, reject, add
        /// and save handlers all read it.
        /// </summary>
        StoriaMonitor CurrentStoria;
        
        private bool isDisconnected;
        public bool IsDisconnected
        {
            get { return isDisconnected; }
            set { SetProperty(ref isDisconnected, value); }
        }

        DownloadImageService DownloadImageService;
        IGalleryService GalleryService;

        /// <summary>
        /// Stores the page and creates the services but subscribes to nothing, so init must be
        /// called before the page responds.
        /// </summary>
        public RistoratoreClientiController(RistoratoreClientiPage view)
        {
            _view = view;

            DownloadImageService = new DownloadImageService();
            GalleryService = DependencyService.Get<IGalleryService>();
        }

        public void init()
        {
            Load();

            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                _view.TopToolbar.menu.IsVisible = false;
                
            // The collections must exist before UpdateLists runs, because UpdateLists clears them
            // and adds to them.
            StorieAttive = new ObservableCollection<StoriaMonitor>();
            StorieVerificate = new ObservableCollection<StoriaMonitor>();

            IsDisconnected = false;
            // When offline, IsConnected shows the no-internet label and the lists stay empty until
            // a refresh succeeds.
            if(IsConnected())
                UpdateLists();

            _view.StorieAttive.ItemsSource = StorieAttive;
            _view.StorieVerificate.ItemsSource = StorieVerificate;

            _view.disconnectedLabel.IsVisible = IsDisconnected;

            _view.StorieAttive.ItemSelected += ItemSelectedAttive;

            _view.accettaButton.Clicked += AccettaButton_Clicked;
            _view.rifiutaButton.Clicked += RifiutaButton_Clicked;

            _view.StorieVerificate.ItemSelected += ItemSelectedVerificate;

            _view.aggiungiAlProfiloButton.Clicked += AggiungiButton_Clicked;

            _view.TopToolbar.indietroButton.Clicked += OnBackPressed;
            _view.TopToolbar.menu.Clicked += ToMenu;

            _view.aggiornaButton.Clicked += Aggiorna;

            var tap = new TapGestureRecognizer();
            tap.Tapped += SaveImageToGallery;
            _view.saveToGalleryLayout.saveImageToGalleryLabel.GestureRecognizers.Add(tap);

            // Hides the loader that Load turned on and shows the list layout.
            ToAllStorie();

            // Runs last so it sees the filled collections and the connection state that
            // IsConnected just set.
            CheckCount();
        }

        /// <summary>
        /// Refresh button handler: it rebuilds the lists on the main thread because it changes
        /// collections bound to the ListViews, then updates the empty-list hint and returns to the
        /// list view.
        /// </summary>
        async void Aggiorna(object sender, EventArgs e)
        {
            Load();

            if (IsConnected())
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    UpdateLists();
                });

            CheckCount();
            ToAllStorie();

        }

        /// <summary>
        /// Toggles OnProfile for CurrentStoria in the database and in its row model. Turning it on
        /// also makes the story Accettata; for example, a rejected story that is added to the
        /// profile becomes accepted. Turning it off leaves Stato unchanged.
        /// </summary>
        async void AggiungiButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                Load();

                if (IsConnected())
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        var storia = DorteTecModel.Instance.DBStorie.Get(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, CurrentStoria.IdUtente, CurrentStoria.IdStoria);

                        if (!storia.OnProfile)
                        {
                            storia.OnProfile = true;
                            CurrentStoria.IsOnProfile = true;
                        }
                        else
                        {
                            storia.OnProfile = false;
                            CurrentStoria.IsOnProfile = false;
                        }

                        if (storia.OnProfile && storia.Stato != STATO_STORIA.Accettata)
                        {
                            storia.Stato = STATO_STORIA.Accettata;
                            // Changes the row's icon text to the same string CreateStoriaViewModel
                            // uses for accepted stories on each platform.
                            CurrentStoria.Stato = Device.RuntimePlatform == Device.Android ? "\uF00C" : "\uE876";
                        }

                        DorteTecModel.Instance.DBStorie.Update(storia);

                        UpdateLists();
                    });
                // Runs even when offline, so the loader that Load turned on is always hidden
                // again.
                ToAllStorie();
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        // ------------------------------  SAVE TO GALLERY  ---------------------------------------- //
        async void SaveImageToGallery(object sender, EventArgs e)
        {
            // Offline taps are ignored without any message.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return;
            }

            // Swaps the label for a loader while the download and save run; both are restored at
            // the end, whatever the outcome.
            _view.saveToGalleryLayout.saveImageToGalleryLabel.IsVisible = false;
            _view.saveToGalleryLayout.saveImageToGalleryLoader.IsVisible = true;
            try
            {
                var gesture = (Label)sender;
                var stackLayout = (StackLayout)gesture.Parent;
                var topLayout = (StackLayout)stackLayout.Parent;
                // Waits about one second on a background thread before the download begins.
                await Task.Run(async () =>
                {
                    Thread.Sleep(1000);
                });

                var byteArray = await DownloadImageService.DownloadImageAsync(CurrentStoria.Immagine);
                // The file name joins a fixed prefix with the current UTC timestamp, so each save
                // gets a new name.
                var saved = await GalleryService.SaveImageFromByte(byteArray, $"VelvaTix-{DateTime.UtcNow.GetTimestamp()}");
                if (saved)
                {
                    _view.saveToGalleryLayout.saveImageToGalleryLabel.Text = Lang.ImageSaved;
                }
                else
                {
                    _view.saveToGalleryLayout.saveImageToGalleryLabel.Text = Lang.Error;
                }
            }
            catch (Exception ex)
            {
                _view.saveToGalleryLayout.saveImageToGalleryLabel.Text = Lang.Error;
            }

            _view.saveToGalleryLayout.saveImageToGalleryLabel.IsVisible = true;
            _view.saveToGalleryLayout.saveImageToGalleryLoader.IsVisible = false;
        }

        // --------------------------- MENU ------------------ //
        async void ToMenu(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(true)));
        }

        async void ToProfile(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(true)));
        }

        /// <summary>
        /// Marks CurrentStoria as Rifiutata. On the next UpdateLists it stays in the verified list
        /// while it is under a day old; after that, if it is not on the profile, it is removed from
        /// the list and deleted.
        /// </summary>
        async void RifiutaButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                Load();

                if (IsConnected())
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        var storia = DorteTecModel.Instance.DBStorie.Get(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, CurrentStoria.IdUtente, CurrentStoria.IdStoria);
                        storia.Stato = STATO_STORIA.Rifiutata;

                        DorteTecModel.Instance.DBStorie.Update(storia);

                        UpdateLists();
                    });

                ToAllStorie();
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Marks CurrentStoria as Accettata and puts it on the profile only when the checkbox is
        /// ticked. An unticked box leaves an existing OnProfile value as it is. ToStoria ticks the
        /// box each time a story opens.
        /// </summary>
        async void AccettaButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                Load();
               if(IsConnected())
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        var storia = DorteTecModel.Instance.DBStorie.Get(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, CurrentStoria.IdUtente, CurrentStoria.IdStoria);
                        storia.Stato = STATO_STORIA.Accettata;

                        if (_view.aggiungiAProfiloCheckbox.IsChecked)
                            storia.OnProfile = true;

                        DorteTecModel.Instance.DBStorie.Update(storia);

                        UpdateLists();
                    });

                ToAllStorie();
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        void ItemSelectedAttive(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises ItemSelected again with a null item; this
            // guard ignores that second call. Clearing the selection also lets the same row be
            // tapped again.
            if (((ListView)sender).SelectedItem == null)
                return;

            var e2 = (ListView)sender;

            CurrentStoria = (StoriaMonitor)e2.SelectedItem;
            ((ListView)sender).SelectedItem = null;

            _view.CondivisioneAttiveLayout.IsVisible = true;
            _view.CondivisioneVerificateLayout.IsVisible = false;

            // Opens the detail view for the story just stored in CurrentStoria.
            ToStoria(null, null);
        }

        void ItemSelectedVerificate(object sender, SelectedItemChangedEventArgs e)
        {
            // Reuses the active-list handler to set CurrentStoria and open the detail view, then
            // swaps in the verified-story controls.
            ItemSelectedAttive(sender, e);

            _view.CondivisioneAttiveLayout.IsVisible = false;
            _view.CondivisioneVerificateLayout.IsVisible = true;

            // The add button's label shows the action that AggiungiButton_Clicked will take for
            // this story.
            if (CurrentStoria.IsOnProfile)
                _view.aggiungiAlProfiloButton.Text = Lang.RemoveFromProfile;
            else
                _view.aggiungiAlProfiloButton.Text = Lang.AddToProfile;
        }

        /// <summary>
        /// Rebuilds both collections from the database for the current locale, newest first.
        /// Rejected stories older than one day that are not on the profile are deleted from the
        /// database and from image storage as a side effect.
        /// </summary>
        public void UpdateLists()
        {
            // Without a current ristoratore or locale there is nothing to list, so the collections
            // keep their old contents.
            if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore == null || DorteTecModel.Instance.DBLocali.CurrentLocale == null)
                return;

            StorieAttive.Clear();
            StorieVerificate.Clear();

            // Refreshes the current locale, which can become null, so it is checked again before
            // its IdLocale is used.
            DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
            if (DorteTecModel.Instance.DBLocali.CurrentLocale == null)
                return;

            var lista = DorteTecModel.Instance.DBStorie.GetAll(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale).OrderByDescending(x => x.Timestamp);

            // d2 marks the start of the last day. d3 is the retention limit: 365 days back for
            // Admin and 30 days for everyone else.
            var d = DateTime.UtcNow;
            var d2 = d.Subtract(new TimeSpan(1, 0, 0, 0));

            DateTime d3;

            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                d3 = d.Subtract(new TimeSpan(365 * 1, 0, 0, 0));
            else
                d3 = d.Subtract(new TimeSpan(30, 0, 0, 0));

#pragma warning disable S3267 // Loops should be simplified with "LINQ" expressions
            foreach (Storia storia in lista)
            {
                // Stories from the last day: Undefined ones go to the active list, and any other
                // state moves the story to the verified list.
                if (storia.Timestamp < d.GetTimestamp() && storia.Timestamp > d2.GetTimestamp())
                {
                    if (storia.Stato == STATO_STORIA.Undefined)
                    {
                        if (!StorieAttive.Any(x => x.IdStoria == storia.IDStoria))
                            this.AddStoria(StorieAttive, storia, true);
                    }
                    else
                    {
                        if (!StorieVerificate.Any(x => x.IdStoria == storia.IDStoria))
                            this.AddStoria(StorieVerificate, storia, false);

                        if (StorieAttive.Any(x => x.IdStoria == storia.IDStoria))
                        {
                            var s = StorieAttive.Where(x => x.IdStoria == storia.IDStoria).FirstOrDefault();
                            StorieAttive.Remove(s);
                        }
                    }
                }
                else
                {
                    // Older stories are never active. Example, non-Admin: an accepted story from
                    // 10 days ago is added to the verified list, while one from 40 days ago is not
                    // added, or is removed if already present.
                    if (!StorieVerificate.Any(x => x.IdStoria == storia.IDStoria) && storia.Timestamp > d3.GetTimestamp())
                    {
                        this.AddStoria(StorieVerificate, storia, false);
                    }

                    if (StorieAttive.Any(x => x.IdStoria == storia.IDStoria))
                    {
                        var s = StorieAttive.Where(x => x.IdStoria == storia.IDStoria).FirstOrDefault();
                        StorieAttive.Remove(s);
                    }

                    if (StorieVerificate.Any(x => x.IdStoria == storia.IDStoria))
                    {
                        if (storia.Timestamp < d3.GetTimestamp() || (!storia.OnProfile && storia.Stato == STATO_STORIA.Rifiutata))
                        {
                            var s = StorieVerificate.Where(x => x.IdStoria == storia.IDStoria).FirstOrDefault();
                            StorieVerificate.Remove(s);
                        }
                    }

                    // Delete failures are swallowed, so one failed story does not stop the loop;
                    // the story will be tried again on the next refresh.
                    if (!storia.OnProfile && storia.Stato == STATO_STORIA.Rifiutata)
                    {
                        try
                        {
                            DorteTecModel.Instance.DBStorie.Delete(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, storia.IDUtente, storia.IDStoria);
                            DorteTecModel.Instance.StorageImmagini.RemoveFile(storia.IDLocale, storia.IDUtente, storia.IDStoria);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
#pragma warning restore S3267 // Loops should be simplified with "LINQ" expressions
            // Reassigns ItemsSource to the same collection instances.
            UpdateVerificate();
            UpdateAttive();
        }

        /// <summary>
        /// Adds a row model for storia to the collection. When withMinimumInterval is true and the
        /// collection already holds a row from the same user newer than four hours ago, only the
        /// newer of the two is kept. Because UpdateLists passes stories newest first, older ones
        /// are usually skipped. Example at 13:00: stories at 12:00 and 10:00 from one user; 12:00
        /// is added first, then 10:00 finds the 12:00 row and is not added.
        /// </summary>
        void AddStoria(ObservableCollection<StoriaMonitor> collection, Storia storia, bool withMinimumInterval)
        {
            var intervalForDoubleStories = DateTime.UtcNow.Subtract(new TimeSpan(0, 4, 0, 0));
            var doubleEntries = collection.Where(x => x.IdUtente == storia.IDUtente && x.Timestamp > intervalForDoubleStories.GetTimestamp()).FirstOrDefault();
            if (doubleEntries != null & withMinimumInterval)
            {
                if (doubleEntries.Timestamp < storia.Timestamp)
                {
                    collection.Remove(doubleEntries);
                    collection.Add(this.CreateStoriaViewModel(storia));
                }
                return;
            }
            else
            {
                collection.Add(this.CreateStoriaViewModel(storia));
            }
        }

        void UpdateAttive()
        {
            _view.StorieAttive.ItemsSource = StorieAttive;
        }

        void UpdateVerificate()
        {
            _view.StorieVerificate.ItemsSource = StorieVerificate;
        }

        /// <summary>
        /// Returns the connection state and updates the view to match. When offline it switches to
        /// the list view, sets the disconnected flag and shows the no-internet text. When online it
        /// hides the label only if the flag was set.
        /// </summary>
        bool IsConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                ToAllStorie();

                isDisconnected = true;
                _view.disconnectedLabel.IsVisible = true;
                _view.disconnectedLabel.Text = Lang.NoInternet;
                return false;
            }
            else
            {
                if (IsDisconnected)
                {
                    isDisconnected = false;
                    _view.disconnectedLabel.IsVisible = false;
                }
                return true;
            }
        }

        /// <summary>
        /// Uses the same label as a hint when there are no active stories, except for Admin. It is
        /// skipped while offline so the no-internet text is not replaced. The else belongs to the
        /// inner if.
        /// </summary>
        void CheckCount()
        {
            if (!isDisconnected)
                if (StorieAttive.Count == 0 && DorteTecModel.Instance.AppVersion != AppVersion.Admin)
                {
                    _view.disconnectedLabel.IsVisible = true;
                    _view.disconnectedLabel.Text = Lang.StoriesClientiRistoratoreTutorial;
                }
                else
                {
                    _view.disconnectedLabel.IsVisible = false;
                }
        }

        /// <summary>
        /// Builds the row model shown in the lists. Stato becomes a platform-specific string for
        /// accepted or rejected stories and stays empty for Undefined ones.
        /// </summary>
        StoriaMonitor CreateStoriaViewModel(Storia storia)
        {
            var stato = "";

            if (storia.Stato == STATO_STORIA.Accettata)
                stato = Device.RuntimePlatform == Device.Android ? "\uF00C" : "\uE876";

            if (storia.Stato == STATO_STORIA.Rifiutata)
                stato = Device.RuntimePlatform == Device.Android ? "\uF00D" : "\uE5CD";

            return new StoriaMonitor
            {
                IdStoria = storia.IDStoria,
                IdUtente = storia.IDUtente,
                NomeUtente = storia.NomeUtente,
                TipoPasto = storia.TipoPasto,
                Sconto = storia.Sconto,
                Stato = stato,
                Immagine = storia.Immagine,
                Timestamp = storia.Timestamp,
                Orario = storia.Timestamp.GetDateTime().Localize(),
                IsOnProfile = storia.OnProfile
            };
        }

        /// <summary>
        /// Shows the story list and hides the loader and the detail view. Only Admin gets a back
        /// button here, because OnBackPressed can leave the list view only in Admin mode.
        /// </summary>
        public void ToAllStorie()
        {
            _view.loader.IsVisible = false;

            _view.allStorieLayout.IsVisible = true;
            _view.storiaLayout.IsVisible = false;

            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                _view.TopToolbar.indietroButton.IsVisible = true;
            }
            else
            {
                _view.TopToolbar.indietroButton.IsVisible = false;
            }

            _view.TopToolbar.title.Text = Lang.Customers;
        }

        /// <summary>
        /// Fills the detail view from CurrentStoria, so that field must be set first. It resets the
        /// save label and ticks the add-to-profile checkbox each time a story opens.
        /// </summary>
        public void ToStoria(object sender, EventArgs e)
        {
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == Device.Android ? "\uF053" : "\uE5E0";
            _view.saveToGalleryLayout.saveImageToGalleryLabel.Text = Lang.SaveImage;

            _view.loader.IsVisible = false;

            _view.allStorieLayout.IsVisible = false;
            _view.storiaLayout.IsVisible = true;

            _view.ScreenImage.Source = CurrentStoria.Immagine;
            _view.nomeUtenteLabel.Text = CurrentStoria.NomeUtente;
            _view.orarioLabel.Text = CurrentStoria.Timestamp.GetDateTime().Localize();
            _view.scontoLabel.Text = CurrentStoria.Sconto;
            _view.pastoLabel.Text = CurrentStoria.TipoPasto.ToString();

            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                _view.infoExtraUtenteLayout.IsVisible = true;

                // For Admin, K is set from the customer's id before the customer's name and email
                // are read, and set again from the current locale's id afterwards; this order must
                // be kept.
                DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(CurrentStoria.IdUtente);
                var cliente = DorteTecModel.Instance.DBUtenti.GetCliente(CurrentStoria.IdUtente);
                _view.nomeLabel.Text = cliente.Nome;
                _view.cognomeLabel.Text = cliente.Cognome;
                _view.emailLabel.Text = cliente.Email;
                DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
            }
            else
            {
                _view.infoExtraUtenteLayout.IsVisible = false;
            }

            _view.aggiungiAProfiloCheckbox.IsChecked = true;

            _view.TopToolbar.indietroButton.IsVisible = true;
            _view.TopToolbar.title.Text = "";
        }

        /// <summary>
        /// Shows only the loader. Each caller later calls ToAllStorie or ToStoria, which hide it
        /// again.
        /// </summary>
        public void Load()
        {
            _view.loader.IsVisible = true;

            _view.allStorieLayout.IsVisible = false;
            _view.storiaLayout.IsVisible = false;
        }

        /// <summary>
        /// From the detail view it returns to the list. From the list, only Admin closes the modal
        /// page; other users stay where they are.
        /// </summary>
        public async void OnBackPressed(object sender, EventArgs e)
        {
            if (!_view.allStorieLayout.IsVisible)
                ToAllStorie();
            else
            {
                if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                {
                    await _view.Navigation.PopModalAsync();
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores value and raises PropertyChanged only when it differs from the current value
        /// according to object.Equals, and returns whether a change was made.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [global::System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
