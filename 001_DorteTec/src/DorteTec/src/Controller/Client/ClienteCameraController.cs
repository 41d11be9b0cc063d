/*
 * Drives the client camera page through layouts shown on a single page: photo capture, acceptance,
 * venue (Locale) selection, meal (Pasto) selection, confirmation and sharing. Each step toggles
 * the visibility of the page's layouts, and OnBackPressed walks back by checking which layout is
 * currently visible. The venue comes either from the search list or, after InitFromDettaglio, from
 * a fixed id, nation and locality. The chosen Locale and Pasto are kept in fields that ToConferma
 * and Share read later. Share hands the photo to the Instagram service, compresses and uploads it,
 * and records a StoriaLoader entry in the model's story database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using DorteTec.Controller.Interfaces;
using DorteTec.Views;
using DorteTec.Services.Interfaces;
using DorteTec.Resources;
using DorteTec.Views.Models;
using DorteTec.Database.Model;
using System.Threading.Tasks;
using DorteTec.Models;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using Xamarin.Forms.Xaml;
using System.IO;
using Firebase.Storage;
using Xamarin.Essentials;
using Plugin.Clipboard;
using FFImageLoading.Forms;
using Xamarin.Forms.Maps;
using System.Timers;
using System.Threading;
using Xamarin.CommunityToolkit.UI.Views;

namespace DorteTec.Controller
{
    /// <summary>
    /// Cliente camera controller for ClienteCameraPage
    /// </summary>
    public class ClienteCameraController : IClienteCameraController
    {
        /// <summary>
        /// View
        /// </summary>
        private ClienteCameraPage _view;

        /// <summary>
        /// Interfaccia for image handling with platform specific method
        /// </summary>
        private IImageManager ImageService;

        /// <summary>
        /// Current mediafile that can be photo or video
        /// </summary>
        private MediaFile CurrentFile;

        /// <summary>
        /// Current file type
        /// </summary>
        private MediaFileType CurrentFileType;

        /// <summary>
        /// Instagram access for share
        /// </summary>
        private IInstagramService InstagramService;
        
        /// <summary>
        /// Bottomsheet stack
        /// </summary>
        public StackLayout DialogStack;
        
        /// <summary>
        /// Image element for a photo
        /// </summary>
        public Image PhotoImage;

        /// <summary>
        /// Media element for a video
        /// </summary>
        public MediaElement Video;

        /// <summary>
        /// Wheter this view is linked to a parent local page
        /// </summary>
        private bool _isFromDettaglio;

        /// <summary>
        /// The id of parent local if this view is linked to a parent local page
        /// </summary>
        private string _idLocale;

        /// <summary>
        /// The nation key of the related parent local if this view is linked to a parent local page
        /// </summary>
        private string _nazione;

        /// <summary>
        /// The locality key of the related parent local if this view is linked to a parent local page
        /// </summary>
        private string _localita;

        /// <summary>
        /// Loaded by ToPastoSelection from DBLocali. ToConferma and Share read it, so they depend
        /// on that step having run first.
        /// </summary>
        private DorteTec.Database.Model.Locale SelectedLocale;

        /// <summary>
        /// Set by ToConferma from SelectedLocale.Pasti by id. Share copies its meal and discount
        /// fields into the story record.
        /// </summary>
        private Pasto SelectedPasto;
        /// <summary>
        /// Created anew for each iOS share. Its Elapsed handler raises ElapsedTimer after 2000 ms,
        /// and Share polls that flag before calling Instagram.
        /// </summary>
        System.Timers.Timer iosTimer;

        /// <summary>
        /// Written on the timer's thread by OnTimedEvent and read by the polling loop in Share.
        /// </summary>
        private bool ElapsedTimer;
        

        public ClienteCameraController(ClienteCameraPage view)
        {
            _view = view;
            InstagramService = DependencyService.Get<IInstagramService>();
            // DependencyService.Get returns null when no platform implementation is registered.
            ImageService = DependencyService.Get<IImageManager>();
        }
        
        /// <summary>
        /// Initialize camera from parent local page
        /// </summary>
        /// <param name="idLocale">The id of local parent</param>
        /// <param name="nazione">The nation key of the local page</param>
        /// <param name="localita">The locality key of the local page</param>
        public void InitFromDettaglio(string idLocale,string nazione,string localita)
        {
            // ToPastoSelection reads these three values to load the venue directly, so the venue
            // search list is skipped.
            _isFromDettaglio = true;
            _idLocale = idLocale;
            _nazione = nazione;
            _localita = localita;
            _view.TopToolbar.menu.IsVisible = false;
            _view.TopToolbar.indietroButton.IsVisible = true;
            // Chiudi is wired only here, so the toolbar back button closes the modal only in the
            // venue-page case.
            _view.TopToolbar.indietroButton.Clicked += Chiudi;
            Init();
        }

        /// <summary>
        /// Initialize camera from dashboard
        /// </summary>
        public void InitFromCamera()
        {
            // With this flag false, OnBackPressed never pops the page from the capture layout, and
            // meal or confirmation steps go back to the venue list.
            _isFromDettaglio = false;
            _view.TopToolbar.indietroButton.IsVisible = false;
            Init();
        }

        /// <summary>
        /// Initialize camera
        /// </summary>
        public void Init()
        {
            _view.TopToolbar.menu.Clicked += ToMenu;
            // Picks a platform-specific glyph code for the search icon; the back labels below do
            // the same.
            _view.LocaleSearchLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF002" : "\uE8B6";

            // A single recognizer is shared by the three back labels. Each tap goes through
            // OnBackPressed, which picks the target step from the visible layout.
            TapGestureRecognizer gestureBack = new TapGestureRecognizer();
            gestureBack.Tapped += (s, e) => {
                Indietro(null,null);
            };
            _view.indietroLocaleLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF053" : "\uE5E0";
            _view.indietroLocaleLabel.GestureRecognizers.Add(gestureBack);

            _view.indietroPastoLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF053" : "\uE5E0";
            _view.indietroPastoLabel.GestureRecognizers.Add(gestureBack);

            _view.indietroConfermaLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF053" : "\uE5E0";
            _view.indietroConfermaLabel.GestureRecognizers.Add(gestureBack);

            // Typing filters the venue list, choosing a venue moves to meal selection, and
            // choosing a meal moves to confirmation.
            _view.LocaleSearchBar.TextChanged += OnTextChanged;
            _view.LocaleListView.ItemSelected += ToPastoSelection;
            _view.PastoListView.ItemSelected += ToConferma;

            SetFotoLayout();
        }

        public void OnTextChanged(object sender, EventArgs e)
        {
            // Blank search text shows the 15 nearest venues. Otherwise the venues are filtered by
            // name first and the 15 nearest matches are shown. Distances come from ToViewModels
            // given CurrentLocation.
            if (string.IsNullOrWhiteSpace(_view.LocaleSearchBar.Text))
                _view.LocaleListView.ItemsSource = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation).OrderBy(x => x.Distanza).Take(15);
            else
                _view.LocaleListView.ItemsSource = DorteTecModel.Instance.AllLocale.FilterByNomeLocale(_view.LocaleSearchBar.Text).ToViewModels(DorteTecModel.Instance.CurrentLocation).OrderBy(x => x.Distanza).Take(15);
        }

        /// <summary>
        /// Get the current mediafile
        /// </summary>
        /// <returns>The current mediafile</returns>
        public MediaFile GetCurrentMediaFile()
        {
            return this.CurrentFile;
        }

        /// <summary>
        /// Setup the camera file layout
        /// </summary>
        public void TakeNewMediaFile()
        {
            // CurrentFile is left as it is until the next capture or pick replaces it.
            SetFotoLayout();
        }
        
        /// <summary>
        /// Take a photo
        /// </summary>
        public async void TakePic()
        {
            try
            {
                // The photo is saved under the DorteTec directory with a fixed file name.
                this.CurrentFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DorteTec",
                    Name = "DorteTecPic.jpg"
                });
                // The type is set before the null check, so it reads Image even when no file was
                // taken.
                this.CurrentFileType = MediaFileType.Image;

                // A null result returns to the capture layout without an alert.
                if (this.CurrentFile == null)
                {
                    SetFotoLayout();
                    return;
                }
                else
                {
                    ShowCurrentMediaFile();
                }
            }
            catch(Exception e)
            {
                SetFotoLayout();
                // Any exception during capture returns to the capture layout and then shows the
                // camera error.
                await _view.DisplayAlert(Lang.Error, Lang.CameraAccessFailed, "Ok");
            }
        }

        /// <summary>
        /// Take media file from gallery
        /// </summary>
        public async void TakeFromGallery()
        {
            try
            {
                // Permission is requested twice. A Denied result shows the alert, and only a
                // Granted result on the second request goes on to pick a photo; any other status
                // does nothing.
                if (await Permissions.RequestAsync<Permissions.Photos>() == PermissionStatus.Denied)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.GalleryAccessFailed, "Ok");
                }

                if (await Permissions.RequestAsync<Permissions.Photos>() == PermissionStatus.Granted)
                {
                    this.CurrentFile = await CrossMedia.Current.PickPhotoAsync();
                    this.CurrentFileType = MediaFileType.Image;
                    // If PickPhotoAsync returned null, ShowCurrentMediaFile does nothing and the
                    // layout stays unchanged.
                    ShowCurrentMediaFile();
                }
            }
            catch(Exception e)
            {
                await _view.DisplayAlert(Lang.Error, Lang.GalleryAccessFailed, "Ok");
                // After a gallery error the page moves to the accept layout.
                ToAcceptPic(null, null);
            }
        }

        /// <summary>
        /// Show current selected mediafile accordingly to its media file type
        /// </summary>
        public async void ShowCurrentMediaFile()
        {
            try
            {
                if (this.CurrentFile != null && this.CurrentFileType == MediaFileType.Image)
                {
                    // The factory defers GetStream until the image source loads, so CurrentFile
                    // must still be readable at that time.
                    _view.ScreenImage.Source = ImageSource.FromStream(() =>
                    {
                        return CurrentFile.GetStream();
                    });

                    // Only image files reach the accept layout; any other type leaves the layout
                    // unchanged.
                    ToAcceptPic(null, null);
                }
            }
            catch(Exception e)
            {
                await _view.DisplayAlert(Lang.Error, e.Message, "Ok");
                ToAcceptPic(null, null);
            }
        }
        
        /// <summary>
        /// Show the photo layout and hide the bottomsheet
        /// </summary>
        public void SetFotoLayout()
        {
            // Hides every step layout, the shared text, the policy links and the loader, so
            // capture starts from a clean screen.
            _view.CondivisioneLayout.IsVisible = false;
            _view.FotoLayout.IsVisible = true;
            _view.LocaleLayout.IsVisible = false;
            _view.PastoLayout.IsVisible = false;
            _view.ConfermaLayout.IsVisible = false;
            _view.AcceptPicLayout.IsVisible = false;
            _view.Shared.IsVisible = false;
            _view.policyLayout.LinksLabel.IsVisible = false;
            _view.loginLoader.IsVisible = false;
        }

        private void SetCondivisioneLayout()
        {
            // Shared by every later step: it shows the sharing area and the publish button and
            // hides capture. Each caller then picks which step layout is visible.
            _view.CondivisioneLayout.IsVisible = true;
            _view.FotoLayout.IsVisible = false;
            _view.PubblicaButton.IsVisible = true;
            _view.Shared.IsVisible = false;
            _view.policyLayout.LinksLabel.IsVisible = true;
        }

        private void ToAcceptPic(object sender,EventArgs e)
        {
            // The accept step shows the taken photo with its actions, and it is also where most
            // error paths land.
            SetCondivisioneLayout();
            _view.LocaleLayout.IsVisible = false;
            _view.PastoLayout.IsVisible = false;
            _view.ConfermaLayout.IsVisible = false;
            _view.AcceptPicLayout.IsVisible = true;
            _view.loginLoader.IsVisible = false;
        }

        /// <summary>
        /// Show the bottomsheet
        /// </summary>
        public void ToLocaleSelection()
        {
            SetCondivisioneLayout();
            _view.LocaleLayout.IsVisible = true;
            _view.PastoLayout.IsVisible = false;
            _view.ConfermaLayout.IsVisible = false;
            _view.AcceptPicLayout.IsVisible = false;
            _view.loginLoader.IsVisible = false;
            // Refills the venue list from the current search text before the user sees it.
            OnTextChanged(null, null);
        }

        public async void ToPastoSelection(object sender, EventArgs e)
        {
            try
            {
                _view.LocaleLayout.IsVisible = false;
                _view.PastoLayout.IsVisible = false;
                _view.ConfermaLayout.IsVisible = false;
                _view.AcceptPicLayout.IsVisible = false;
                // Only the loader is visible while the venue loads off the UI thread.
                _view.loginLoader.IsVisible = true;
                if (_isFromDettaglio)
                {
                    await Task.Run(() =>
                    {
                        // From a venue page the stored id, nation and locality are used, and
                        // sender is not read.
                        SelectedLocale = DorteTecModel.Instance.DBLocali.Get(_idLocale, _nazione, _localita);
                    });
                }
                else
                {
                    // The handler also fires when SelectedItem is cleared below; this return
                    // ignores that second event.
                    if (((ListView)sender).SelectedItem == null)
                        return;

                    // The view model is read on the UI thread before Task.Run, so the background
                    // lambda does not touch the ListView.
                    var viewmodel = (LocaleViewModel)((ListView)sender).SelectedItem;
                    await Task.Run(() =>
                    {
                        SelectedLocale = DorteTecModel.Instance.DBLocali.Get(viewmodel.Id,viewmodel.Nazione,viewmodel.Localita);
                    });

                    ((ListView)sender).SelectedItem = null;
                }


                // Only the meals offered at the current time are listed for picking.
                var pasti = SelectedLocale.Pasti.GetPastiByDateTime(DateTime.Now);

                var viewmodels = pasti.ToViewModels();

                _view.PastoListView.ItemsSource = viewmodels;

                SetCondivisioneLayout();
                _view.loginLoader.IsVisible = false;
                _view.LocaleLayout.IsVisible = false;
                _view.PastoLayout.IsVisible = true;
                _view.ConfermaLayout.IsVisible = false;
                _view.AcceptPicLayout.IsVisible = false;
                _view.policyLayout.LinksLabel.IsVisible = true;

                // Preselects the meal that matches the current time exactly. Setting SelectedItem
                // raises ItemSelected and runs ToConferma. That method looks the meal up by Id, so
                // a new view model instance is enough.
                var selectedPasto = pasti.GetExactPastoByDateTime(DateTime.Now);

                if (selectedPasto != null)
                {
                    _view.PastoListView.SelectedItem = selectedPasto.ToViewModel();
                }
                else if (viewmodels.Count == 1)
                {
                    // With no exact match, a single listed meal is chosen automatically. For
                    // example, one lunch entry selects that lunch, while two entries wait for the
                    // user.
                    _view.PastoListView.SelectedItem = viewmodels.FirstOrDefault();
                }
            }
            catch(Exception x)
            {
                // The alert has an empty message, and the page falls back to the accept step.
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                ToAcceptPic(null, null);
            }
        }

        /// <summary>
        /// Show the confirmation layout in bottomsheet
        /// </summary>
        /// <param name="sender">The meal list view</param>
        /// <param name="e">Event arguments</param>
        public async void ToConferma(object sender,EventArgs e)
        {
            try
            {
                // Ignores the event raised when SelectedItem is cleared below.
                if (((ListView)sender).SelectedItem == null)
                    return;

                var selectedPastoViewModel = (PastoViewModel)((ListView)sender).SelectedItem;

                // If no meal in the loaded venue has this Id, SelectedPasto is null and the reads
                // below throw into the catch.
                SelectedPasto = SelectedLocale.Pasti.Find(x => x.Id == selectedPastoViewModel.Id);

                ((ListView)sender).SelectedItem = null;

                _view.selectedLocaleConfermaIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF015" : "\uE88A";
                _view.SelectedLocaleConferma.Text = SelectedLocale.NomeAttività;
                _view.selectedPastoIcon.Text = selectedPastoViewModel.Icon;
                _view.selectedPasto.Text = SelectedPasto.TipoPasto.ToString();
                _view.selectedScontoIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF06B" : "\uE8B1";

                // Discount text priority: a defined alternative discount first, then non-blank
                // free text, then the percentage. For example, ScontoPercentuale 20 shows "20%".
                if (SelectedPasto.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
                {
                    _view.selectedSconto.Text = SelectedPasto.ScontoAlternativo.Stringify();
                }
                else if (!string.IsNullOrWhiteSpace(SelectedPasto.ScontoTestuale))
                {
                    _view.selectedSconto.Text = SelectedPasto.ScontoTestuale;
                }
                else
                {
                    _view.selectedSconto.Text = SelectedPasto.ScontoPercentuale.ToString() + "%";
                }
                // Copies the venue's trimmed Instagram handle to the clipboard.
                CrossClipboard.Current.SetText(SelectedLocale.Instagram.Trim());
                
                SetCondivisioneLayout();
                // The prompt names the venue's handle and a second fixed handle.
                _view.Shared.Text = Lang.ShareLabel1CameraPage + " @" + SelectedLocale.Instagram + " "+Lang.And+" @sample_handle";
                _view.Shared.IsVisible = true;
                _view.policyLayout.LinksLabel.IsVisible = true;
                _view.LocaleLayout.IsVisible = false;
                _view.PastoLayout.IsVisible = false;
                _view.ConfermaLayout.IsVisible = true;
                _view.AcceptPicLayout.IsVisible = false;
                _view.loginLoader.IsVisible = false;
            }
            catch(Exception x)
            {
                await _view.DisplayAlert(Lang.Error, x.Message, "Ok");
                ToAcceptPic(null, null);
            }
        }
        
        /// <summary>
        /// Share mediafile to Instagram and upload it with the selected local and meal info
        /// </summary>
        public async void Share()
        {
            try
            {
                // Hides confirmation and shows the loader while sharing and upload run.
                _view.ConfermaLayout.IsVisible = false;
                _view.loginLoader.IsVisible = true;
                _view.Shared.IsVisible = true;
                _view.policyLayout.LinksLabel.IsVisible = true;
                // On Android, Instagram is opened after a 2-second background wait and before the
                // upload. On iOS, a 2-second timer starts here and Instagram opens only after both
                // the upload and the timer have finished.
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Task.Run(() =>
                    {
                        // The sleep runs inside Task.Run, so the UI thread stays responsive during
                        // the wait.
                        Thread.Sleep(2000);
                    });
                    InstagramService.Share(this.CurrentFile.Path, this.CurrentFileType);
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    ElapsedTimer = false;
                    iosTimer = new System.Timers.Timer();

                    // Hook up the Elapsed event for the timer. 
                    iosTimer.Elapsed += OnTimedEvent;
                    iosTimer.Interval = 2000;
                    iosTimer.Enabled = true;
                }                

                // On a background task the file is read into memory, compressed, uploaded, and a
                // story record is written only when a URL comes back.
                await Task.Run(async () =>
                {
                    DateTime timestamp = DateTime.UtcNow;
                    // The story id is this moment's timestamp, and the same value is stored as
                    // Timestamp below, so the two always match.
                    var idStoria = timestamp.GetTimestamp().ToString();
                    byte[] imageData;
                    byte[] compressedImageData;
                    string url = "";
                    using (var ms = new MemoryStream())
                    {
                        this.CurrentFile.GetStream().CopyTo(ms);
                        imageData = ms.ToArray();
                    }
                    // Compresses at medium quality without resizing before the upload.
                    compressedImageData = ImageService.Compress(imageData, QualityLevel.MediumWithoutResizing);

                    using (MemoryStream memoryStream = new MemoryStream(compressedImageData))
                    {
                        // The upload is keyed by venue id, client id and story id.
                        url = await DorteTecModel.Instance.StorageImmagini.UploadFile(memoryStream, SelectedLocale.IdLocale, DorteTecModel.Instance.DBUtenti.CurrentCliente.Id, idStoria);
                    }
                    // A blank URL skips the record, and the flow continues to the success text as
                    // usual.
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        StoriaLoader storia = new StoriaLoader
                        {
                            IDUtente = DorteTecModel.Instance.DBUtenti.CurrentCliente.Id,
                            IDLocale = SelectedLocale.IdLocale,
                            IDStoria = idStoria,
                            NazioneLocale = SelectedLocale.Nazione,
                            LocalitaLocale = SelectedLocale.Localita,
                            NomeLocale = SelectedLocale.NomeAttività,
                            InstagramLocale = SelectedLocale.Instagram,
                            IdPasto = SelectedPasto.Id,
                            ScontoPercentuale = SelectedPasto.ScontoPercentuale,
                            ScontoAlternativo = SelectedPasto.ScontoAlternativo,
                            ScontoTestuale = SelectedPasto.ScontoTestuale,
                            ScontoAsString = SelectedPasto.GetScontoAsString(),
                            NomeUtente = DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente.Encrypt(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id),
                            TipoPasto = SelectedPasto.TipoPasto,
                            Timestamp = timestamp.GetTimestamp(),
                            Immagine = url,
                            Giorno = timestamp.GetGiorno()
                        };
                        // The username is stored encrypted with the client id, alongside the
                        // venue, meal and discount details.
                        DorteTecModel.Instance.DBStorie.CreateStoriaLoader(storia);
                    }
                });
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Task.Run(() =>
                    {
                        // Polls every 500 ms until OnTimedEvent sets ElapsedTimer, so Instagram
                        // opens no sooner than 2 seconds after sharing began. If the upload took
                        // longer, the loop exits at once.
                        while (!ElapsedTimer)
                        {
                            Thread.Sleep(500);
                        }
                    });
                    iosTimer.Dispose();
                    InstagramService.Share(this.CurrentFile.Path, this.CurrentFileType);
                }

                // Returns to the accept step and replaces the prompt with the success text naming
                // both handles.
                ToAcceptPic(null, null);
                _view.Shared.IsVisible = true;
                _view.Shared.Text = Lang.ShareLabel2CameraPage + " @" + SelectedLocale.Instagram + " "+Lang.And+" @sample_handle " + Lang.ShareLabel3CameraPage;
                _view.policyLayout.LinksLabel.IsVisible = true;
            }
            catch (Exception e)
            {
                // On any failure the timer is disposed and Instagram sharing is still attempted
                // with the current file, followed by the error alert. If that share also throws,
                // only the alert and the accept layout are shown.
                if (iosTimer != null)
                    iosTimer.Dispose();
                try
                {
                    InstagramService.Share(this.CurrentFile.Path, this.CurrentFileType);
                    ToAcceptPic(null, null);
                    _view.Shared.IsVisible = false;
                    await _view.DisplayAlert(Lang.Error, Lang.SharePhotoFailed, "Ok");
                    _view.policyLayout.LinksLabel.IsVisible = true;
                }
                catch (Exception )
                {
                    await _view.DisplayAlert(Lang.Error, Lang.SharePhotoFailed, "Ok");
                    ToAcceptPic(null, null);
                }
            }
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Runs on the timer's thread and only raises the flag that Share polls.
            ElapsedTimer = true;
        }

        public async void TakeVideo()
        {
        }

        /// <summary>
        /// Open the profile menu
        /// </summary>
        private async void ToMenu(object sender, EventArgs e)
        {
            // Opens the profile page modally inside its own navigation page.
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }
        public async void ToProfile(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }

        private void Indietro(object sender,EventArgs e)
        {
            OnBackPressed();
        }

        public async void OnBackPressed()
        {
            // Back steps: accept goes to capture; the venue list goes to accept; meal and
            // confirmation go to accept from a venue page and to the venue list otherwise; capture
            // from a venue page closes the modal. The checks run in this order, so the first
            // visible layout wins.
            if (_view.AcceptPicLayout.IsVisible)
            {
                this.SetFotoLayout();
            }
            else if (_view.LocaleLayout.IsVisible)
            {
                ToAcceptPic(null, null);
            }
            else if (_view.PastoLayout.IsVisible)
            {
                if (_isFromDettaglio)
                {
                    ToAcceptPic(null, null);
                }
                else
                {
                    ToLocaleSelection();
                }
            }
            else if (_view.ConfermaLayout.IsVisible)
            {
                if (_isFromDettaglio)
                {
                    ToAcceptPic(null, null);
                }
                else
                {
                    ToLocaleSelection();
                }
            }
            else if (_view.FotoLayout.IsVisible && _isFromDettaglio)
            {
                await _view.Navigation.PopModalAsync();
            }
        }
        private async void Chiudi(object sender, EventArgs e)
        {
            // The modal closes only when the page was opened from a venue page.
            if (_isFromDettaglio)
            {
                await _view.Navigation.PopModalAsync();
            }
        }

        public bool IsFromDettaglio()
        {
            // Lets the page check which entry point initialized the controller.
            return this._isFromDettaglio;
        }
    }
}
