/*
 * Collects a customer's profile on a CompletaRegistrazionePage and saves it as a Cliente through
 * DorteTecModel.Instance.DBUtenti. The profile is username, name, surname, sex and birth date.
 * Callers use InitToCreate or InitToModify; both call Init to fill the sex picker and wire both
 * save triggers to Completa, then set isModifying. InitToModify prefills the fields from the
 * current customer, while InitToCreate prefills them from Google or Apple sign-in credentials when
 * either login reports Created. CompletaCliente validates the input, builds the Cliente with "-"
 * for blank optional fields, writes it on a background task, updates CurrentCliente and navigates.
 * Load and ToForm swap the form for a loader around that work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Models;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using DorteTec.Views.Team;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class CompletaRegistrazioneController : BaseController<CompletaRegistrazionePage>, ICompletaRegistrazioneController
    {
        /// <summary>
        /// Email written into the saved Cliente; it comes from the constructor, not from any form
        /// field.
        /// </summary>
        private string _mail;
        /// <summary>
        /// Decides whether saving and the back button pop the modal page (modify) or move on to the
        /// next screen (create).
        /// </summary>
        private bool isModifying;

        public CompletaRegistrazioneController(CompletaRegistrazionePage view, string mail) : base(view)
        {
            _view = view;
            _mail = mail;
        }

        /// <summary>
        /// Init runs first so the picker's ItemsSource exists before SelectedIndex is set below.
        /// The toolbar menu is relabelled End and the avanti button is hidden, leaving the menu as
        /// the save trigger.
        /// </summary>
        public void InitToModify()
        {
            Init();
            _view.TopToolbar.menu.Text = Lang.End;
            _view.avantiButton.IsVisible = false;
            isModifying = true;
            _view.usernameEditorCompletaRegistrazione.Text =
                DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente;
            _view.nomeEditorCompletaRegistrazione.Text = DorteTecModel.Instance.DBUtenti.CurrentCliente.Nome;
            _view.cognomeEditorCompletaRegistrazione.Text =
                DorteTecModel.Instance.DBUtenti.CurrentCliente.Cognome;

            // Maps the stored text to the picker index in Init's list order. Any other value,
            // including "-", selects index 2.
            switch (DorteTecModel.Instance.DBUtenti.CurrentCliente.Sesso)
            {
                case "Maschio":
                    _view.sessoEntry.SelectedIndex = 0;
                    break;
                case "Femmina":
                    _view.sessoEntry.SelectedIndex = 1;
                    break;
                case "Preferisco non specificare":
                    _view.sessoEntry.SelectedIndex = 2;
                    break;
                default:
                    _view.sessoEntry.SelectedIndex = 2;
                    break;
            }

            // Birth dates are stored as day/month/year joined by '/', or "-" when absent. For
            // example, "5/3/1990" splits into ["5","3","1990"] and becomes DateTime(1990, 3, 5),
            // giving the fields "5", "3" and "1990". If there are fewer than three parts, a part
            // is not a number or the date is impossible, the exception is swallowed and the three
            // fields keep their previous text.
            if (DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita != "-")
            {
                string[] split = DorteTecModel.Instance.DBUtenti.CurrentCliente.DataNascita.Split('/');
                try
                {
                    DateTime dt = new DateTime(int.Parse(split[2]), int.Parse(split[1]), int.Parse(split[0]));
                    _view.giornoNascitaEntry.Text = dt.Day.ToString();
                    _view.meseNascitaEntry.Text = dt.Month.ToString();
                    _view.annoNascitaEntry.Text = dt.Year.ToString();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The toolbar menu and back button are hidden after Init's ToForm call, so the avanti
        /// button is the visible save trigger in create mode.
        /// </summary>
        public void InitToCreate()
        {
            Init();
            _view.TopToolbar.menu.IsVisible = false;
            _view.TopToolbar.indietroButton.IsVisible = false;
            isModifying = false;
            // Either provider's Created status is enough to prefill the name fields from the
            // Firebase credentials.
            if (DorteTecModel.Instance.GoogleLoginStatus == GoogleLoginStatus.Created
                || DorteTecModel.Instance.AppleLoginStatus == AppleLoginStatus.Created)
            {
                _view.usernameEditorCompletaRegistrazione.Text =
                    DorteTecModel.Instance.AuthFirebase.GetCredentialsUsername();
                _view.nomeEditorCompletaRegistrazione.Text =
                    DorteTecModel.Instance.AuthFirebase.GetCredentialsName();
                _view.cognomeEditorCompletaRegistrazione.Text =
                    DorteTecModel.Instance.AuthFirebase.GetCredentialsSurname();
            }
        }

        /// <summary>
        /// Both Completa subscriptions are added here, so the menu and the avanti button run the
        /// same save path.
        /// </summary>
        public void Init()
        {
            _view.sessoEntry.ItemsSource = new List<string>
            {
                "Maschio",
                "Femmina",
                "Preferisco non specificare"
            };

            _view.TopToolbar.title.Text = Lang.Profile;
            _view.TopToolbar.indietroButton.Clicked += OnBackPressed;
            _view.TopToolbar.menu.FontFamily = "Bold";
            _view.TopToolbar.menu.FontSize = 17;
            _view.TopToolbar.menu.Clicked += Completa;
            _view.avantiButton.Clicked += Completa;
            ToForm();
        }

        /// <summary>
        /// Event-handler wrapper so CompletaCliente can be awaited and its exceptions are caught
        /// inside it.
        /// </summary>
        private async void Completa(object sender, EventArgs e)
        {
            await CompletaCliente();
        }

        /// <summary>
        /// The username is the only required field; an empty one returns before Load, so the form
        /// never disappears. With no connection, an alert is shown and nothing is saved. Otherwise
        /// the loader is shown, the Cliente is built with its Id from DorteTecModel.Instance.Uid
        /// and saved, and any exception becomes an error alert. The final ToForm brings the form
        /// back after a success, an exception or a missing connection.
        /// </summary>
        private async Task CompletaCliente()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_view.usernameEditorCompletaRegistrazione.Text))
                {
                    await _view.DisplayAlert(Lang.Error, Lang.UsernameError, "Ok");
                    return;
                }
                else
                {
                    if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    {
                        Load();

                        try
                        {
                            DorteTec.Database.Models.Cliente cliente = new DorteTec.Database.Models.Cliente();

                            cliente.Id = DorteTecModel.Instance.Uid;
                            cliente.Email = _mail;
                            cliente.NomeUtente = _view.usernameEditorCompletaRegistrazione.Text;
                            if (string.IsNullOrWhiteSpace(_view.nomeEditorCompletaRegistrazione.Text))
                                cliente.Nome = "-";
                            else
                                cliente.Nome = _view.nomeEditorCompletaRegistrazione.Text;

                            if (string.IsNullOrWhiteSpace(_view.cognomeEditorCompletaRegistrazione.Text))
                                cliente.Cognome = "-";
                            else
                                cliente.Cognome = _view.cognomeEditorCompletaRegistrazione.Text;

                            // SelectedItem is null when nothing is chosen, so the cast yields null
                            // and the field is stored as "-".
                            if (string.IsNullOrWhiteSpace((string) _view.sessoEntry.SelectedItem))
                                cliente.Sesso = "-";
                            else cliente.Sesso = (string) _view.sessoEntry.SelectedItem;

                            // If any one of the three parts is blank, the whole date is stored as
                            // "-", so a partly filled date is discarded.
                            if (string.IsNullOrWhiteSpace(_view.giornoNascitaEntry.Text) ||
                                string.IsNullOrWhiteSpace(_view.meseNascitaEntry.Text) ||
                                string.IsNullOrWhiteSpace(_view.annoNascitaEntry.Text))
                                cliente.DataNascita = "-";
                            else
                            {
                                string dataNascita = _view.giornoNascitaEntry.Text + "/" + _view.meseNascitaEntry.Text +
                                                     "/" + _view.annoNascitaEntry.Text;
                                // Both padded and unpadded day and month are accepted, for example
                                // "05/03/1990" and "5/3/1990". The year must have four digits. The
                                // stored string is the text as typed, not a reformatted date.
                                string[] formats = {"dd/MM/yyyy", "d/M/yyyy"};
                                DateTime validateDate;
                                if (DateTime.TryParseExact(dataNascita, formats, CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out validateDate))
                                {
                                    // A future date is rejected. ToForm is called here because the
                                    // early return skips the final ToForm while the loader from
                                    // Load is still showing.
                                    if (validateDate > DateTime.Now)
                                    {
                                        await _view.DisplayAlert(Lang.Error, Lang.TimeTravelerError, "Ok");
                                        ToForm();
                                        return;
                                    }
                                    else
                                        cliente.DataNascita = dataNascita;
                                }
                                else
                                {
                                    await _view.DisplayAlert(Lang.Error, Lang.DateTimeError, "Ok");
                                    ToForm();
                                    return;    
                                }
                            }
                            
                            // The database write runs on a thread-pool thread and is awaited, so
                            // CurrentCliente is only replaced after CreateCliente returns without
                            // throwing. The same call is used for creating and for modifying.
                            await Task.Run(() =>
                            {
                                DorteTecModel.Instance.DBUtenti.CreateCliente(cliente);
                            });
                            DorteTecModel.Instance.DBUtenti.CurrentCliente = cliente;
                            if (isModifying)
                            {
                                await _view.Navigation.PopModalAsync();
                            }
                            else
                            {
                                // Team builds replace the main page with the team navigation page.
                                // Other builds push the tutorial modally, passing true.
                                if (DorteTecModel.Instance.AppType == AppType.Team)
                                    Application.Current.MainPage = new TeamClienteNavigationPage();
                                else
                                    await _view.Navigation.PushModalAsync(new ClienteTutorialPage(true));
                            }
                        }
                        catch (Exception ex)
                        {
                            // After this alert, control falls through to the ToForm below so the
                            // user can correct the input and retry.
                            await _view.DisplayAlert(Lang.Error, ex.Message, "Ok");
                        }
                    }
                    else
                    {
                        await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, ex.Message, "Ok");
            }
            ToForm();
        }

        private void Load()
        {
            _view.TopToolbar.menu.IsVisible = false;
            _view.formStack.IsVisible = false;
            _view.loginLoader.IsVisible = true;
        }

        private void ToForm()
        {
            _view.TopToolbar.menu.IsVisible = true;
            _view.formStack.IsVisible = true;
            _view.loginLoader.IsVisible = false;
        }

        /// <summary>
        /// Back only closes the page in modify mode; in create mode the press is ignored.
        /// </summary>
        public async void OnBackPressed(object sender, EventArgs e)
        {
            if (isModifying)
            {
                await _view.Navigation.PopModalAsync();
            }
        }
    }
}
