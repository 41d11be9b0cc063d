/*
 * Manages the secondary photos of the current restaurateur's locale. It loads them into a
 * carousel, adds a picked photo after compressing and uploading it, and removes one from both the
 * database and file storage. Each operation first calls Load to show the loading layout and ends
 * with ToMainView. Every change is followed by Update, so the images list and the carousel match
 * the database. InitToCreate and InitToModify differ in whether the list is fetched before Init
 * wires the buttons, and in what Back does afterwards.
 */
using DorteTec.Models;
using DorteTec.Services.Interfaces;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class RistoratoreGestisciFotoLocaleController : Interfaces.IRistoratoreGestisciFotoLocaleController
    {
        RistoratoreGestisciFotoLocalePage _view;
        /// <summary>
        /// May be null; Back checks it before asking that page to refresh.
        /// </summary>
        DettaglioLocalePage _dettaglioLocaleView;

        /// <summary>
        /// Set by the two Init methods; Back pops the page only when this is true.
        /// </summary>
        bool isModifying;
        /// <summary>
        /// Holds the last list fetched by Update, and AddFoto counts it to enforce the photo limit.
        /// After InitToCreate it stays the empty list from the constructor, because no fetch
        /// happens there.
        /// </summary>
        List<Database.Model.FirebaseImage> images;

        IImageManager ImageService;

        public RistoratoreGestisciFotoLocaleController(RistoratoreGestisciFotoLocalePage view, DettaglioLocalePage dettaglioLocaleView)
        {
            _view = view;
            _dettaglioLocaleView = dettaglioLocaleView;

            images = new List<Database.Model.FirebaseImage>();
            ImageService = DependencyService.Get<IImageManager>();
        }

        public void InitToCreate()
        {
            Load();
            isModifying = false;
            Init();
        }

        public async void InitToModify()
        {
            Load();
            isModifying = true;
            // Awaited so the carousel is filled before Init shows the main view.
            await Update();
            Init();
        }

        /// <summary>
        /// Fetches the images on a background thread, then binds them after the await. Any failure
        /// leaves the previous list and carousel in place, and the result is true in every case.
        /// </summary>
        public async Task<bool> Update()
        {
            try
            {
                await Task.Run(() =>
                {
                    images = DorteTecModel.Instance.DBLocali.GetImmaginiSecondarie(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
                });
                _view.immaginiCarousel.ItemsSource = images.ToViewModels();
            }
            catch (Exception) { }
            
            return true;
        }

        public void Init()
        {
            _view.TopToolbar.menu.IsVisible = false;
            _view.aggiungiImmagineButton.Clicked += AddFoto;
            _view.TopToolbar.indietroButton.Clicked += Back;
            ToMainView();
        }

        public async void RemoveFoto(string idImmagine, string urlImmagine)
        {
            Load();
            try
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // The database entry is deleted first; if that throws, the storage file is
                        // not touched.
                        DorteTecModel.Instance.DBLocali.DeleteImmagineSecondaria(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, idImmagine);
                        DorteTecModel.Instance.StorageImmagini.RemoveFile(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id,
                            DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, idImmagine);
                    }
                    catch (Exception) { }
                });
                await Update();
            }
            catch (Exception) { }
            ToMainView();
        }

        public async void AddFoto(object sender, EventArgs e)
        {
            Load();
            try
            {
                // Limite massimo di immagini secondarie raggiunto
                if (images != null && images.Count >= 15)
                {
                    await _view.DisplayAlert(Resources.Lang.Error, Resources.Lang.SecondaryImagesCountLimit, "Ok");
                    ToMainView();
                    return;
                }
                // A cancelled pick gives null, which skips straight to ToMainView.
                var mediaFile = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();

                if (mediaFile != null)
                {
                    // The id comes from the current UTC time and names both the storage file and
                    // the database entry.
                    string idImmagine = DateTime.UtcNow.GetTimestamp().ToString();
                    var stream = mediaFile.GetStream();
                    byte[] bytes;
                    using (var memoryStream = new System.IO.MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        bytes = memoryStream.ToArray();
                    }

                    // Wait for the file to be compressed
                    bytes = ImageService.Compress(bytes, QualityLevel.MediumWithoutResizing);

                    // Uploading the file
                    string fileUrl = "";
                    using (var memoryStream = new System.IO.MemoryStream(bytes))
                    {
                        // The upload comes before the database write because the returned URL is
                        // what SetImmagineSecondaria stores.
                        fileUrl = await DorteTecModel.Instance.StorageImmagini.UploadFile(memoryStream, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, 
                            DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, idImmagine);
                    }

                    await Task.Run(() =>
                    {
                        DorteTecModel.Instance.DBLocali.SetImmagineSecondaria(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, idImmagine, fileUrl);
                    });
                    // Refreshing here also updates the count checked against the limit on the next
                    // add.
                    await Update();
                }
            }
            catch (Exception) { }
            ToMainView();
            
        }

        public void Load()
        {
            _view.baseLayout.IsVisible = false;
            _view.loadingLayout.IsVisible = true;
        }

        public void ToMainView()
        {
            _view.baseLayout.IsVisible = true;
            _view.loadingLayout.IsVisible = false;
        }

        public async void Back(object sender, EventArgs e)
        {
            // In create mode the handler does nothing and the page stays open.
            if (isModifying)
            {
                if (_dettaglioLocaleView != null)
                {
                    _dettaglioLocaleView._controller.HandleUpdatedLocale();
                }
                await _view.Navigation.PopModalAsync();
            }
        }
    }
}
