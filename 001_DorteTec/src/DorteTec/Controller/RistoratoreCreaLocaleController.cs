/*
 * Runs a two-step form in which the current restaurateur creates or edits a venue record and then
 * saves it. InitToCreate or InitToModify sets the mode flags and the Locale being edited. Both
 * then call Init, which prefills fields from the current restaurateur, wires the toolbar and
 * checkbox handlers and shows the first form. The toolbar menu button runs Avanti: on the first
 * form, ToForm2 copies the category, cuisine and price checkboxes into Locale; on the second form,
 * CompletaLocale validates the input, uploads the picked photo through ManageImmagini and writes
 * the venue, image, Instagram link, validation request and restaurateur record. The flags
 * _isModifying and _isModifyingImage, set at init and by AddLocalImage, decide which uploads and
 * writes happen.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorteTec.Database.Model;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using Xamarin.Forms;
using DorteTec.Controller.Interfaces;
using DorteTec.Views;
using Plugin.Media.Abstractions;
using Plugin.Media;
using DorteTec.Services.Interfaces;

namespace DorteTec.Controller
{
    /// <summary>
    /// Holds the state of one pass through the form, so the same instance must be initialised with
    /// one of the two Init methods before any form navigation.
    /// </summary>
    public class RistoratoreCreaLocaleController : IRistoratoreCreaLocaleController
    {
        /// <summary>
        /// Page whose controls are read and written by every method here.
        /// </summary>
        readonly RistoratoreCreaLocalePage _view;
        /// <summary>
        /// Detail page to refresh after an edit; when it is null, or in create mode, a successful
        /// save pushes the meal page instead of closing this one.
        /// </summary>
        readonly DettaglioLocalePage _dettaglioLocaleView;
        
        /// <summary>
        /// Venue being built or edited: a new instance in create mode, or the database's
        /// CurrentLocale in modify mode. The Manage methods write into it, and on save it becomes
        /// DBLocali.CurrentLocale.
        /// </summary>
        Locale Locale;
        /// <summary>
        /// Photo chosen by the user; it stays null until AddLocalImage gets a result, and
        /// CompletaLocale refuses to create a new venue while it is null.
        /// </summary>
        MediaFile LocalImageFile;
        bool _isModifying;
        /// <summary>
        /// Set only when a photo is picked in modify mode, so an edit without a new picture keeps
        /// the stored images and uploads nothing.
        /// </summary>
        bool _isModifyingImage;
        
        /// <summary>
        /// String returned by the high-quality upload, or loaded by PopulateFields; it is stored
        /// with DBLocali.SetImmagine.
        /// </summary>
        string Immagine;
        /// <summary>
        /// String returned by the medium-quality upload, or Locale.Immagine when editing; it is
        /// passed to Locale.Populate.
        /// </summary>
        string LowImmagine;
        /// <summary>
        /// Set by ManageImmagini when an upload fails, used as the message of the exception thrown
        /// in CompletaLocale, and cleared by ToForm2.
        /// </summary>
        string ManageImmaginiErrorMessage;

        /// <summary>
        /// Compression service resolved once, at construction, from the Xamarin DependencyService.
        /// </summary>
        readonly IImageManager ImageService;

        string InstagramLink;

        /// <summary>
        /// Only stores the pages and resolves the image service; Locale stays null until
        /// InitToCreate or InitToModify runs.
        /// </summary>
        public RistoratoreCreaLocaleController(RistoratoreCreaLocalePage view, DettaglioLocalePage dettaglioLocalePage)
        {
            _view = view;
            _dettaglioLocaleView = dettaglioLocalePage;
            LocalImageFile = null;

            ImageService = DependencyService.Get<IImageManager>();
        }

        /// <summary>
        /// Create mode: both flags are cleared and a fresh Locale is used, so CompletaLocale will
        /// require a picked photo.
        /// </summary>
        public void InitToCreate()
        {
            _isModifying = false;
            _isModifyingImage = false;

            _view.addLocalImageButton.Text = Lang.Add;

            Locale = new Locale();
            Init();
        }

        /// <summary>
        /// Modify mode runs as async void, so callers cannot await it, and any failure only shows a
        /// generic alert.
        /// </summary>
        public async void InitToModify()
        {
            try
            {
                _isModifying = true;
                _isModifyingImage = false;

                _view.addLocalImageButton.Text = Lang.Change;

                // Offline, the venue is not reloaded and the fields are not filled; Locale keeps
                // its previous value, which is null on a fresh controller, and Init still runs.
                if(Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
                    Locale = DorteTecModel.Instance.DBLocali.CurrentLocale;

                    // Must run before Init because it sets Immagine and LowImmagine, which an edit
                    // without a new photo resubmits.
                    PopulateFields();
                }

                Init();
            }
            catch (Exception e)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Fills the first form from CurrentRistoratore. Because it runs after PopulateFields, the
        /// restaurateur's name and phone replace those just read from the venue; CompletaLocale
        /// keeps the two in step.
        /// </summary>
        public void Init()
        {
            _view.nomeAttivitaEntry.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.NomeLocale;
            _view.areaLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Area;
            _view.localitaLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita;
            _view.viaLabel.Text = StringExtensions.GetIndirizzoForLocation(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo);
            _view.telefonoEntry.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Telefono;
            _view.mailLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Email;

            _view.TopToolbar.menu.FontFamily = "Bold";
            _view.TopToolbar.menu.FontSize = 17;
            // A single menu button serves as both the next and the finish button; Avanti picks the
            // action from which form is visible.
            _view.TopToolbar.menu.Clicked += Avanti;
            _view.addLocalImageButton.Clicked += AddLocalImage;

            // The four price checkboxes act as a radio group. Checking Media sets Alta, Economica
            // and No to false; each of those raises CheckedChanged, but its handler sees its own
            // box unchecked and does nothing, so the cascade stops after one level.
            _view.fasciaPrezzoSelectorLayout.fasciaAltaCheckbox.CheckedChanged += FasciaAltaSelected;
            _view.fasciaPrezzoSelectorLayout.fasciaMediaCheckbox.CheckedChanged += FasciaMediaSelected;
            _view.fasciaPrezzoSelectorLayout.fasciaEconomicaCheckbox.CheckedChanged += FasciaEconomicaSelected;
            _view.fasciaPrezzoSelectorLayout.fasciaNoCheckbox.CheckedChanged += FasciaNoSelected;

            // Always start on the first form, whatever state the page was left in.
            ToForm1(null, null);
        }

        /// <summary>
        /// Acts only when its own box becomes checked, so unticking it leaves all four clear and
        /// ManageFasciaPrezzo then keeps the venue's current band.
        /// </summary>
        void FasciaNoSelected(object sender, CheckedChangedEventArgs e)
        {
            if(_view.fasciaPrezzoSelectorLayout.fasciaNoCheckbox.IsChecked)
            {
                _view.fasciaPrezzoSelectorLayout.fasciaAltaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaEconomicaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaMediaCheckbox.IsChecked = false;
            }
        }

        void FasciaEconomicaSelected(object sender, CheckedChangedEventArgs e)
        {
            if(_view.fasciaPrezzoSelectorLayout.fasciaEconomicaCheckbox.IsChecked)
            {
                _view.fasciaPrezzoSelectorLayout.fasciaAltaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaMediaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaNoCheckbox.IsChecked = false;
            }
        }

        void FasciaMediaSelected(object sender, CheckedChangedEventArgs e)
        {
            if(_view.fasciaPrezzoSelectorLayout.fasciaMediaCheckbox.IsChecked)
            {
                _view.fasciaPrezzoSelectorLayout.fasciaAltaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaEconomicaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaNoCheckbox.IsChecked = false;
            }
        }

        void FasciaAltaSelected(object sender, CheckedChangedEventArgs e)
        {
            if(_view.fasciaPrezzoSelectorLayout.fasciaAltaCheckbox.IsChecked)
            {
                _view.fasciaPrezzoSelectorLayout.fasciaEconomicaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaMediaCheckbox.IsChecked = false;
                _view.fasciaPrezzoSelectorLayout.fasciaNoCheckbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens the photo picker. A cancelled pick returns null and changes nothing, so any
        /// earlier choice and the button text stay as they were.
        /// </summary>
        async void AddLocalImage(object sender, EventArgs e)
        {
            try
            {
                var image = await CrossMedia.Current.PickPhotoAsync();
                if(image != null)
                {
                    LocalImageFile = image;

                    try
                    {
                        // FromStream takes a factory, so LocalImageFile.GetStream is called when
                        // the preview loads, not on this line; a failure here aborts before the
                        // button text and flags change.
                        _view.localImage.Source = ImageSource.FromStream(() => LocalImageFile.GetStream());
                    }
                    catch(Exception ex)
                    {
                        await _view.DisplayAlert(Lang.Error, "", "Ok");
                        return;
                    }

                    _view.addLocalImageButton.Text = Lang.Change;

                    // In create mode the flag is not needed, because ManageImmagini always uploads
                    // there.
                    if(_isModifying)
                    {
                        _isModifyingImage = true;
                    }
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// On the first form, back closes the modal page; on the second, it returns to the first.
        /// While the loader is shown both forms are hidden, so back does nothing.
        /// </summary>
        public void OnBackPressed()
        {
            if(_view.form1Stack.IsVisible)
            {
                _view.Navigation.PopModalAsync();
            }

            if(_view.form2Stack.IsVisible)
            {
                ToForm1(null, null);
                return;
            }
        }

        /// <summary>
        /// Resets visibility so that only form 1 shows and the menu reads Next. The validation
        /// paths in ToForm2 use it as their fallback.
        /// </summary>
        public void ToForm1(object sender, EventArgs e)
        {
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == "Android" ? "\uF078" : "\uE5E0";

            _view.loginLoader.IsVisible = false;
            _view.form1Stack.IsVisible = true;
            _view.form2Stack.IsVisible = false;
            _view.TopToolbar.menu.IsVisible = true;
            _view.TopToolbar.menu.Text = Lang.Next;
        }

        /// <summary>
        /// Form 1 visible means advance and validate; form 2 visible means save. With both hidden
        /// during loading, a tap is ignored.
        /// </summary>
        void Avanti(object sender, EventArgs e)
        {
            if(_view.form1Stack.IsVisible)
            {
                ToForm2(null, null);
                return;
            }

            if(_view.form2Stack.IsVisible)
            {
                CompletaLocale(null, null);
                return;
            }
        }

        /// <summary>
        /// Shows the loader and then copies every checkbox into Locale inside Task.Run before
        /// checking the counts. CompletaLocale also calls it, so returning to form 2 always
        /// re-reads the selections.
        /// </summary>
        public async void ToForm2(object sender, EventArgs e)
        {
            try
            {
                Load();

                _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == "Android" ? "\uF053" : "\uE5E0";

                await Task.Run(() => 
                {
                    ManageCategorieAttivita();
                    ManageTipologieCucina();
                    ManageFasciaPrezzo();
                });
                

                // Example: with no category ticked, Categorie.Count is 0, so the user gets the
                // AtLeastCategoriaAttivita alert and is sent back to form 1 before the cuisine
                // check runs.
                if (Locale.Categorie.Count < 1)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.AtLeastCategoriaAttivita, "ok");
                    ToForm1(null, null);
                    return;
                }

                if (Locale.TipiCucina.Count < 1)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.AtLeastTipoCucina, "ok");
                    ToForm1(null, null);
                    return;
                }

                // Cleared here so that a message from an earlier failed save does not carry over.
                ManageImmaginiErrorMessage = "";

                _view.loginLoader.IsVisible = false;
                _view.form1Stack.IsVisible = false;
                _view.form2Stack.IsVisible = true;
                _view.TopToolbar.menu.IsVisible = true;
                _view.TopToolbar.menu.Text = "Fine";
            }
            catch (Exception ex)
            {
                ToForm1(null, null);
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Hides both forms and the menu button while work runs, so the user cannot trigger Avanti
        /// again until a form is shown.
        /// </summary>
        void Load()
        {
            _view.TopToolbar.menu.IsVisible = false;
            _view.loginLoader.IsVisible = true;
            _view.form1Stack.IsVisible = false;
            _view.form2Stack.IsVisible = false;
        }

        /// <summary>
        /// The checks run in order: photo required only in create mode, network, then five
        /// non-blank fields (name, Instagram name, quartiere, phone and Instagram link). Each
        /// failure shows an alert and calls ToForm2, which re-reads the checkboxes and shows form 2
        /// again.
        /// </summary>
        public async void CompletaLocale(object sender, EventArgs e)
        {
            try
            {
                if (!_isModifying && LocalImageFile == null)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.ImageMissingError, "Ok");
                    ToForm2(null, null);
                    return;
                }

                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    ToForm2(null, null);
                    return;
                }

                if (string.IsNullOrWhiteSpace(_view.nomeAttivitaEntry.Text) || string.IsNullOrWhiteSpace(_view.nomeInstagramEntry.Text) ||
                    string.IsNullOrWhiteSpace(_view.quartiereEntry.Text) || string.IsNullOrWhiteSpace(_view.telefonoEntry.Text) ||
                    string.IsNullOrWhiteSpace(_view.linkInstagramEntry.Text))
                {
                    await _view.DisplayAlert(Lang.Error, Lang.MissingInfoError, "Ok");
                    ToForm2(null, null);
                    return;
                }

               Load();

               // Written inside the lambda below. If there is no validation record, it stays false
               // and a validation request is created later.
               var isValid = false;

               // Uploads happen first, so Populate receives the new LowImmagine. A false result
               // throws, and the outer catch shows the generic error alert; the message itself is
               // not shown.
               await Task.Run(async() => 
               {
                    if (!await ManageImmagini())
                        throw new Exception(ManageImmaginiErrorMessage);

                    var valid = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);

                    if (valid != null)
                        isValid = valid.Verified;

                    // Passes the restaurateur Id in both of the first two positions and removes
                    // every "@" from the Instagram name, so "@my_place" is stored as "my_place";
                    // the quartiere is title-cased.
                    Locale.Populate(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, _view.nomeAttivitaEntry.Text, LowImmagine,
                                     DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo,
                                     DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Area,
                                     _view.quartiereEntry.Text.ToTitleCase(), "Italia", _view.nomeInstagramEntry.Text.Replace("@", ""), _view.telefonoEntry.Text,
                                     DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Latitudine, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Longitudine, isValid);

                    // The restaurateur is re-read from the database. If that returns null, no
                    // venue data is written, but the navigation below still runs.
                    DorteTecModel.Instance.DBUtenti.CurrentRistoratore = DorteTecModel.Instance.DBUtenti.GetRistoratore(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);

                    if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
                    {
                        // Coordinates are copied again from the freshly read record and override
                        // those passed to Populate.
                        Locale.Latitudine = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Latitudine;
                        Locale.Longitudine = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Longitudine;

                        // When editing, the high-quality image is replaced only if a new photo was
                        // picked, and the venue is then updated by IdLocale. In create mode, only
                        // the image is written at this point.
                        if(_isModifying)
                        {
                            if (_isModifyingImage)
                                DorteTecModel.Instance.DBLocali.SetImmagine(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, Immagine);

                            DorteTecModel.Instance.DBLocali.Update(Locale.IdLocale, Locale);
                        }
                        else
                        {
                            DorteTecModel.Instance.DBLocali.SetImmagine(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, Immagine);
                        }
                        
                        DorteTecModel.Instance.DBLocali.SetInstagramLocale(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, _view.linkInstagramEntry.Text.Trim());
                        DorteTecModel.Instance.DBLocali.CurrentLocale = Locale;

                        // A venue that is not yet verified gets a validation request each time it
                        // is saved.
                        if (!isValid)
                            DorteTecModel.Instance.DBValidazioneLocali.CreateToValidate(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);

                        // Keeps the restaurateur's name and phone equal to the venue's, since Init
                        // fills form 1 from the restaurateur.
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.NomeLocale = Locale.NomeAttività;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Telefono = Locale.Telefono;
                        
                        DorteTecModel.Instance.DBUtenti.UpdateRistoratore(DorteTecModel.Instance.DBUtenti.CurrentRistoratore);
                    }
               });

                // After an edit opened from the detail page, that page is refreshed and this modal
                // closes; otherwise the meal creation page is pushed.
                if (_isModifying && _dettaglioLocaleView != null)
                {
                    _dettaglioLocaleView._controller.HandleUpdatedLocale();
                    await _view.Navigation.PopModalAsync();
                }
                else
                {
                    await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreCreaPastoPage(false, null)));
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }

            // Runs after both success and failure, hiding the loader that Load showed and putting
            // form 2 back on screen.
            ToForm2(null, null);
        }

        /// <summary>
        /// Later checks win, but the radio handlers keep at most one box ticked; with none ticked,
        /// FasciaPrezzo keeps its existing value.
        /// </summary>
        void ManageFasciaPrezzo()
        {
            if (_view.fasciaPrezzoSelectorLayout.fasciaAltaCheckbox.IsChecked)
                Locale.FasciaPrezzo = FASCIA_PREZZO.Alta;

            if (_view.fasciaPrezzoSelectorLayout.fasciaMediaCheckbox.IsChecked)
                Locale.FasciaPrezzo = FASCIA_PREZZO.Media;

            if (_view.fasciaPrezzoSelectorLayout.fasciaEconomicaCheckbox.IsChecked)
                Locale.FasciaPrezzo = FASCIA_PREZZO.Economica;

            if (_view.fasciaPrezzoSelectorLayout.fasciaNoCheckbox.IsChecked)
                Locale.FasciaPrezzo = FASCIA_PREZZO.Undefined;
        }

        /// <summary>
        /// Replaces the menu list with a single "-" entry. It then uploads the photo twice, at High
        /// and Medium quality, into Immagine and LowImmagine. An edit without a new photo uploads
        /// nothing and keeps the values from PopulateFields.
        /// </summary>
        async Task<bool> ManageImmagini()
        {
            try
            {
                Locale.Menu = new System.Collections.Generic.List<string>() { "-" };

                if(_isModifying)
                {
                    try
                    {

                        if (_isModifyingImage)
                        {
                            byte[] readBytes = null;

                            using (var ms = new MemoryStream())
                            {
                                // The whole picked photo is read into memory once, and both
                                // compressions start from these same bytes.
                                LocalImageFile.GetStream().CopyTo(ms);
                                readBytes = ms.ToArray();
                            }

                            // The high-quality copy is stored as Immagine; the medium copy below
                            // becomes LowImmagine and so the venue's own image field.
                            var compressedBytes = ImageService.Compress(readBytes, QualityLevel.High);

                            using(var stream = new MemoryStream(compressedBytes))
                            {
                                // Each upload is keyed by the restaurateur Id, twice, and a UTC
                                // timestamp string computed at the moment of that upload.
                                Immagine = await DorteTecModel.Instance.StorageImmagini.UploadFile(stream, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DateTime.UtcNow.GetTimestamp().ToString());
                            }

                            compressedBytes = ImageService.Compress(readBytes, QualityLevel.Medium);

                            using (var stream = new MemoryStream(compressedBytes))
                            {
                                LowImmagine = await DorteTecModel.Instance.StorageImmagini.UploadFile(stream, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DateTime.UtcNow.GetTimestamp().ToString());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ManageImmaginiErrorMessage = Lang.Error;
                        return false;
                    }
                }
                else
                {
                    // LocalImageFile is non-null here, because CompletaLocale rejects a create
                    // without a photo before calling this method.
                    try
                    {
                        byte[] readBytes = null;

                        using (var ms = new MemoryStream())
                        {
                            LocalImageFile.GetStream().CopyTo(ms);
                            readBytes = ms.ToArray();
                        }

                        var compressedBytes = ImageService.Compress(readBytes, QualityLevel.High);

                        using (var stream = new MemoryStream(compressedBytes))
                        {
                            Immagine = await DorteTecModel.Instance.StorageImmagini.UploadFile(stream, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DateTime.UtcNow.GetTimestamp().ToString());
                        }

                        compressedBytes = ImageService.Compress(readBytes, QualityLevel.Medium);

                        using (var stream = new MemoryStream(compressedBytes))
                        {
                            LowImmagine = await DorteTecModel.Instance.StorageImmagini.UploadFile(stream, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DateTime.UtcNow.GetTimestamp().ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        ManageImmaginiErrorMessage = Lang.Error;
                        return false;
                    }
                }
            }
            catch(Exception ex)
            {
                ManageImmaginiErrorMessage = Lang.Error;
            }

            return true;
        }

        /// <summary>
        /// Passes each of the 11 activity checkboxes, with its enum value and checked state, to a
        /// helper that updates Locale.Categorie from that flag.
        /// </summary>
        void ManageCategorieAttivita()
        {
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Ristorante, _view.categoriaAttivitaSelectorLayout.ristoranteCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Pizzeria, _view.categoriaAttivitaSelectorLayout.pizzeriaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Bar, _view.categoriaAttivitaSelectorLayout.barCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.FastFood, _view.categoriaAttivitaSelectorLayout.fastFoodCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Osteria, _view.categoriaAttivitaSelectorLayout.osteriaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Trattoria, _view.categoriaAttivitaSelectorLayout.trattoriaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Bistrot, _view.categoriaAttivitaSelectorLayout.bistrotCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Pub, _view.categoriaAttivitaSelectorLayout.pubCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Pasticceria, _view.categoriaAttivitaSelectorLayout.pasticceriaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Gelateria, _view.categoriaAttivitaSelectorLayout.gelateriaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateCategoriaAttivitaFromCheckbox(Locale.Categorie, CATEGORIA_ATTIVITA.Enoteca, _view.categoriaAttivitaSelectorLayout.enotecaCheckbox.IsChecked);
        }

        /// <summary>
        /// Does the same for the 27 cuisine checkboxes; some control names differ from their
        /// values, such as tipiciLocaliCheckbox for PiattiTipiciLocali and celiaciCheckbox for
        /// PerCeliaci.
        /// </summary>
        void ManageTipologieCucina()
        {
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Sushi, _view.tipoCucinaSelectorLayout.sushiCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Orientale, _view.tipoCucinaSelectorLayout.orientaleCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Ramen, _view.tipoCucinaSelectorLayout.ramenCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Mediterranea, _view.tipoCucinaSelectorLayout.mediterraneaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Messicana, _view.tipoCucinaSelectorLayout.messicanaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Peruviana, _view.tipoCucinaSelectorLayout.peruvianaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.PiattiTipiciLocali, _view.tipoCucinaSelectorLayout.tipiciLocaliCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Gourmet, _view.tipoCucinaSelectorLayout.gourmetCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Pizza, _view.tipoCucinaSelectorLayout.pizzaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Pesce, _view.tipoCucinaSelectorLayout.pesceCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Carne, _view.tipoCucinaSelectorLayout.carneCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.CoffeeBar, _view.tipoCucinaSelectorLayout.coffeeBarCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.CocktailBar, _view.tipoCucinaSelectorLayout.cocktailBarCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Poke, _view.tipoCucinaSelectorLayout.pokeCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Healthy, _view.tipoCucinaSelectorLayout.healthyCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.PerCeliaci, _view.tipoCucinaSelectorLayout.celiaciCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Vegetariana, _view.tipoCucinaSelectorLayout.vegetarianaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Vegana, _view.tipoCucinaSelectorLayout.veganaCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.LoungeBar, _view.tipoCucinaSelectorLayout.loungeBarCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.WineBar, _view.tipoCucinaSelectorLayout.wineBarCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Kebab, _view.tipoCucinaSelectorLayout.kebabCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Hamburger, _view.tipoCucinaSelectorLayout.hamburgerCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Panini, _view.tipoCucinaSelectorLayout.paniniCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Dolci, _view.tipoCucinaSelectorLayout.dolciCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Gelati, _view.tipoCucinaSelectorLayout.gelatiCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.StreetFood, _view.tipoCucinaSelectorLayout.streetFoodCheckbox.IsChecked);
            TipoPastoExtensions.UpdateTipoCucinaFromCheckbox(Locale.TipiCucina, TIPO_CUCINA.Birre, _view.tipoCucinaSelectorLayout.birreCheckbox.IsChecked);
        }


        /// <summary>
        /// Does the reverse of the Manage methods for an edit: it ticks the selectors from the
        /// stored venue and fills the text fields. The preview uses the high-quality string, cast
        /// to an ImageSource, and the Instagram link comes from its own database call.
        /// </summary>
        void PopulateFields()
        {
            _view.categoriaAttivitaSelectorLayout.Populate(Locale.Categorie);
            _view.tipoCucinaSelectorLayout.Populate(Locale.TipiCucina);
            _view.fasciaPrezzoSelectorLayout.Populate(Locale.FasciaPrezzo);

            _view.nomeAttivitaEntry.Text = Locale.NomeAttività;
            _view.quartiereEntry.Text = Locale.Quartiere;
            _view.nomeInstagramEntry.Text = Locale.Instagram;
            _view.telefonoEntry.Text = Locale.Telefono;
            Immagine = DorteTecModel.Instance.DBLocali.GetImmagine(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
            LowImmagine = Locale.Immagine;
            _view.localImage.Source = (ImageSource)Immagine;

            _view.linkInstagramEntry.Text = DorteTecModel.Instance.DBLocali.GetInstagramLocale(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
        }

    }
}
