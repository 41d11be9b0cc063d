/*
 * Shows a story's image fitted to the screen. For a client it hides the sharing area. For a
 * restaurateur it fills the user, discount and meal labels, relabels the button as a removal, and
 * wires it to Rimuovi, which clears the story's OnProfile flag and closes the page. Both paths
 * must set _imageUrl before calling Init, which binds it.
 */
using FFImageLoading.Forms;
using Plugin.Connectivity;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using DorteTec.Views.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class StoriaController : Interfaces.IStoriaController
    {
        StoriaPage _view;
        /// <summary>
        /// Set only in the restaurateur path, which is the only one that wires Rimuovi; the same
        /// holds for _idStoria.
        /// </summary>
        string _idUtente;
        string _idStoria;
        string _imageUrl;

        public StoriaController(StoriaPage view)
        {
            _view = view;
        }

        public void InitByCliente(StoriaViewModel storia)
        {
            _imageUrl = storia.Immagine;
            _view.CondivisioneLayout.IsVisible = false;
            Init();
        }

        public void InitByRistoratore(StoriaViewModel storia)
        {
            _view.aggiungiAlProfiloButton.Text = "  " + Lang.RemoveFromProfile + "  ";

            _idUtente = storia.IdUtente;
            _idStoria = storia.Id;

            _imageUrl = storia.Immagine;

            _view.nomeUtenteIcon.Text = storia.UserIcon;
            _view.nomeUtenteLabel.Text = storia.NomeUtente;
            // The discount glyph is picked per platform, using the same codes as the discount icon
            // in RistoratoreLocaleManagementController.
            _view.scontoIcon.Text = Device.RuntimePlatform == "Android" ? "\uF06B" : "\uE8B1";
            _view.scontoLabel.Text = storia.Sconto;
            _view.pastoIcon.Text = storia.PastoIcon;
            _view.pastoLabel.Text = storia.TipoPasto.ToString();

            _view.aggiungiAlProfiloButton.Clicked += Rimuovi;
            Init();
        }

        public void Init()
        {
            _view.ScreenImage.Source = _imageUrl;

            _view.ScreenImage.VerticalOptions = LayoutOptions.FillAndExpand;
            _view.ScreenImage.HorizontalOptions = LayoutOptions.FillAndExpand;
            _view.ScreenImage.Aspect = Aspect.AspectFit;
        }

        private async void Rimuovi(object sender, EventArgs e)
        {
            try
            {
                // Controllo connettività
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                await Task.Run(() =>
                {
                    // The story is found by the current restaurateur's id, the author's id and the
                    // story id, then saved with OnProfile false, all off the UI thread.
                    var story = DorteTecModel.Instance.DBStorie.Get(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, _idUtente, _idStoria);
                    story.OnProfile = false;
                    DorteTecModel.Instance.DBStorie.Update(story);
                });
                await _view.DisplayAlert(Lang.RemovedFromProfile, "", "Ok");
                await _view.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                // Any failure shows an error alert with an empty message and keeps the page open.
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }
    }
}
