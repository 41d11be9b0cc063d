/*
 * Lets a restaurateur build the list of meal discounts (Pasto) for the locale held in
 * DorteTecModel.Instance.DBLocali.CurrentLocale and then save it. Init wires the page controls to
 * handlers, and the page switches between a summary list and a creation form by toggling IsVisible
 * flags; Load shows a loader between steps. In the form, the toolbar menu runs CompletaPasto,
 * which builds a Pasto with CreaPasto and appends it to CurrentLocale.Pasti. In the summary, the
 * menu runs Finish, which checks the discount count, reloads the restaurateur, sets validation and
 * coordinates, and writes the locale. Tapping a summary row offers to delete that Pasto.
 * InitToCreate or InitToModify must run before Init's logic, because they set _isModifying, which
 * Init reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Plugin.Connectivity;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class RistoratoreCreaPastoController : IRistoratoreCreaPastoController
    {
        /// <summary>
        /// Page whose controls are read for input and whose views are shown or hidden to move
        /// between the summary, form and loader states.
        /// </summary>
        private RistoratoreCreaPastoPage _view;
        /// <summary>
        /// Replaced by each CreaPasto call; CompletaPasto adds it to the locale only when CreaPasto
        /// returns true.
        /// </summary>
        private Pasto CurrentPasto;
        /// <summary>
        /// Set by the CreaPasto steps when they fail and returned by GetErrorMessage; nothing
        /// resets it on success, so it keeps the last failure reason.
        /// </summary>
        private string ErrorString;
        /// <summary>
        /// Optional detail page; Finish asks its controller to refresh after saving, and skips this
        /// when the page is null.
        /// </summary>
        private DettaglioLocalePage _dettaglioLocaleView;
        /// <summary>
        /// Decides whether Init opens the tutorial and whether Finish closes the modal or ends the
        /// session and restarts the flow.
        /// </summary>
        private bool _isModifying;

        /// <summary>
        /// Bound to the summary ListView and refilled from CurrentLocale.Pasti by UpdateAllPasti.
        /// </summary>
        public ObservableCollection<PastoViewModel> AllPasti { get; set; }

        /// <summary>
        /// Created in Init and bound to the alternative-discount picker; repopulated for the chosen
        /// meal type whenever a meal checkbox is checked.
        /// </summary>
        public ObservableCollection<string> ScontiAlternativi { get; set; }

        public RistoratoreCreaPastoController(RistoratoreCreaPastoPage view, DettaglioLocalePage dettaglioLocalePage)
        {
            _view = view;
            _dettaglioLocaleView = dettaglioLocalePage;
            AllPasti = new ObservableCollection<PastoViewModel>();
        }

        /// <summary>
        /// Pre-checks all seven day boxes so a new discount defaults to every day; the modify path
        /// leaves the boxes as the page has them.
        /// </summary>
        public void InitToCreate()
        {
            _isModifying = false;
            _view.giornoSelectorLayout.lunediCheckbox.IsChecked = true;
            _view.giornoSelectorLayout.martediCheckbox.IsChecked = true;
            _view.giornoSelectorLayout.mercolediCheckbox.IsChecked = true;
            _view.giornoSelectorLayout.giovediCheckbox.IsChecked = true;
            _view.giornoSelectorLayout.venerdiCheckbox.IsChecked = true;
            _view.giornoSelectorLayout.sabatoCheckbox.IsChecked = true;
            _view.giornoSelectorLayout.domenicaCheckbox.IsChecked = true;
            Init();
        }

        public void InitToModify()
        {
            _isModifying = true;
            Init();
        }

        /// <summary>
        /// Subscribes the page events, binds both collections, applies the visibility rules for
        /// AppVersion and AppType, and ends in the summary view.
        /// </summary>
        public void Init()
        {
            _view.TopToolbar.indietroButton.Clicked += Back;
            _view.selectPastoLayout.colazioneCheckbox.CheckedChanged += ColazioneSelected;
            _view.selectPastoLayout.pranzoCheckbox.CheckedChanged += PranzoSelected;
            _view.selectPastoLayout.aperitivoCheckbox.CheckedChanged += AperitivoSelected;
            _view.selectPastoLayout.cenaCheckbox.CheckedChanged += CenaSelected;
            _view.TopToolbar.menu.FontFamily = "Bold";
            _view.TopToolbar.menu.FontSize = 17;
            _view.TopToolbar.menu.Clicked += ClickedFine;
            ScontiAlternativi = new ObservableCollection<string>();
            // Starts with the Undefined meal type, because no meal checkbox is checked yet.
            ScontiAlternativi.PopulateScontiAlternativi(TIPO_PASTO.Undefined);
            _view.scontoAlternativo.ItemsSource = ScontiAlternativi;
            _view.scontoAlternativo.SelectedIndexChanged += ScontoAlternativoSelected;
            _view.scontoPercentuale.TextChanged += ScontoPercentualeSelected;
            _view.scontoTestuale.TextChanged += ScontoTestualeSelected;
            _view.chiudiTutorialButton.Clicked += ShowHideTutorial;
            _view.creaNuovoButton.Clicked += ToCreaPasto;
            _view.comeFunzionaButton.Clicked += ShowHideTutorial;
            _view.riepilogoPasti.ItemsSource = AllPasti;
            _view.riepilogoPasti.ItemSelected += EliminaPasto;

            // The custom discount section is shown only in the Admin version.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                _view.scontoPersonalizzatoLayout.IsVisible = true;
            }
            else
            {
                _view.scontoPersonalizzatoLayout.IsVisible = false;
            }

            // Team apps hide meal selection, because ManageTipoPasto forces TIPO_PASTO.Tutti for
            // them whatever is checked.
            if (DorteTecModel.Instance.AppType == AppType.Team)
            {
               _view.selectPastoLayout.IsVisible = false;
            }

            // A new locale opens with the tutorial; modifying goes straight to the list.
            if (!_isModifying)
            {
                ShowTutorial();
            }
            else
            {
                HideTutorial();
            }

            // Makes the summary the active view whether or not the tutorial was just shown.
            ToRiepilogoPasti();
        }

        /// <summary>
        /// Toggles the tutorial; OnBackPressed also calls it with null arguments, which it ignores.
        /// </summary>
        private void ShowHideTutorial(object sender, EventArgs e)
        {
            if (_view.tutorial.IsVisible == true)
            {
                HideTutorial();
            }
            else
            {
                ShowTutorial();
            }
        }

        /// <summary>
        /// The toolbar menu is only offered while the tutorial is hidden.
        /// </summary>
        private void HideTutorial()
        {
            _view.tutorial.IsVisible = false;
            _view.TopToolbar.menu.IsVisible = true;
        }

        private void ShowTutorial()
        {
            _view.tutorial.IsVisible = true;
            _view.TopToolbar.menu.IsVisible = false;
        }

        /// <summary>
        /// Handles a tap on a summary row by asking whether to delete that Pasto.
        /// </summary>
        private async void EliminaPasto(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // check if selected item is valid    
                if (((ListView)sender).SelectedItem == null)
                    return;

                // store in a local variable
                ListView casted = (ListView)sender;

                // The selection is cleared straight away so the same row can be tapped again; the
                // ItemSelected event this raises returns early at the null check.
                PastoViewModel selected = (PastoViewModel)casted.SelectedItem;
                ((ListView)sender).SelectedItem = null;

                // The confirmation text shows the meal type, discount and days of the tapped row.
                if (await _view.DisplayAlert(Lang.DeleteDiscount, selected.TipoPasto + " - " + selected.Sconto + " - " + selected.Giorni, Lang.Yes, Lang.No))
                {
                    Load();
                    // Removal affects only the in-memory CurrentLocale.Pasti, found by Id; it
                    // reaches the database only when Finish calls Update.
                    Pasto pasto = DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti.Find(x => x.Id == selected.Id);
                    DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti.Remove(pasto);

                    ToRiepilogoPasti();
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded; the user sees a generic alert and the list is
                // redisplayed.
                ex.ToString();
                ToRiepilogoPasti();
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Runs inside Finish's background task after the restaurateur is reloaded, keyed on that
        /// restaurateur's Id. With no validation record, the locale is marked invalid and a
        /// validation request is created. With a record, IsValid copies Verified, and an unverified
        /// record triggers another CreateToValidate call.
        /// </summary>
        private void ManageValidazione()
        {
            ValidazioneLocale validazione = DorteTecModel.Instance.DBValidazioneLocali.GetValidazione(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);

            if (validazione != null)
            {
                DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid = validazione.Verified;
                if (!validazione.Verified)
                {
                    DorteTecModel.Instance.DBValidazioneLocali.CreateToValidate(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
                }
            }
            else
            {
                DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid = false;
                DorteTecModel.Instance.DBValidazioneLocali.CreateToValidate(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
            }

            // The locale takes its coordinates from the freshly loaded restaurateur.
            DorteTecModel.Instance.DBLocali.CurrentLocale.Latitudine = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Latitudine;
            DorteTecModel.Instance.DBLocali.CurrentLocale.Longitudine = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Longitudine; 
        }

        /// <summary>
        /// The three discount inputs exclude each other: entering one clears the other two. The
        /// early return when the field is empty prevents a loop. For example, typing 20 here clears
        /// the text field, ScontoTestualeSelected fires on the now-empty text and returns.
        /// </summary>
        private void ScontoPercentualeSelected(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(_view.scontoPercentuale.Text))
                return;
            if (_view.scontoAlternativo.SelectedItem != null)
            {
                _view.scontoAlternativo.SelectedItem = null;
            }
            if (!String.IsNullOrWhiteSpace(_view.scontoTestuale.Text))
            {
                _view.scontoTestuale.Text = "";
            }
        }

        /// <summary>
        /// Picking an alternative discount clears the percentage and text fields. Clearing the
        /// picker sets SelectedItem to null, which returns early here.
        /// </summary>
        private void ScontoAlternativoSelected(object sender, EventArgs e)
        {
            if (_view.scontoAlternativo.SelectedItem == null)
                return;
            if (!String.IsNullOrWhiteSpace(_view.scontoPercentuale.Text))
            {
                _view.scontoPercentuale.Text = "";
            }
            if (!String.IsNullOrWhiteSpace(_view.scontoTestuale.Text))
            {
                _view.scontoTestuale.Text = "";
            }
        }

        /// <summary>
        /// Typing a text discount clears the picker and the percentage field, with the same early
        /// return on empty text.
        /// </summary>
        private void ScontoTestualeSelected(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(_view.scontoTestuale.Text))
                return;
            if (_view.scontoAlternativo.SelectedItem != null)
            {
                _view.scontoAlternativo.SelectedItem = null;
            }
            if (!String.IsNullOrWhiteSpace(_view.scontoPercentuale.Text))
            {
                _view.scontoPercentuale.Text = "";
            }
        }
           
        /// <summary>
        /// The single toolbar menu means Done in the form and End in the summary. While only the
        /// loader is visible, neither branch runs.
        /// </summary>
        private void ClickedFine(object sender, EventArgs e)
        {
            if (_view.creaPastoView.IsVisible == true)
            {
                CompletaPasto(sender, e);
            }
            else if (_view.riepilogoPastiView.IsVisible == true)
            {
                Finish(sender, e);
            }
        }

        /// <summary>
        /// Shows the loader, then runs CreaPasto on a background task. The closure sets success
        /// only when the Pasto was valid and added.
        /// </summary>
        private async void CompletaPasto(object sender, EventArgs e)
        {
            bool success;
            try
            {
                success = false;
                Load();

                await Task.Run(() =>
                {
                    if (CreaPasto())
                    {
                        DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti.Add(CurrentPasto);
                        success = true;
                    }
                });

                // The alert is generic; the specific reason is left in ErrorString for
                // GetErrorMessage. Success or not, the summary is shown again.
                if (!success)
                {
                    await _view.DisplayAlert(Lang.Error, "", "Ok");
                }

                ToRiepilogoPasti();
            }
            catch (Exception ex)
            {
                ex.ToString();
                ToRiepilogoPasti();
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Saves the locale. Saving needs CheckSconti to pass, except in the Admin version.
        /// </summary>
        private async void Finish(object sender, EventArgs e)
        {
            if (CheckSconti() || DorteTecModel.Instance.AppVersion == AppVersion.Admin) //controllo correttezza sconti
            {
                try
                {  
                    // Connectivity is checked before Load, so a failure leaves the user on the
                    // summary view.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                        return;
                    }

                    Load();

                    await Task.Run(() =>
                    {
                        // Reloads the restaurateur by Id. If that returns null, validation and the
                        // locale update are both skipped and CurrentRistoratore stays null.
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore = DorteTecModel.Instance.DBUtenti.GetRistoratore(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);

                        if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
                        {
                            ManageValidazione();
                            DorteTecModel.Instance.DBLocali.Update(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale);
                        }
                    });

                    if (_dettaglioLocaleView != null)
                    {
                        _dettaglioLocaleView._controller.HandleUpdatedLocale();
                    }

                    // Modifying closes the modal. Creating shows the pending-validation notice,
                    // clears the restaurateur, locale, Uid and K, and restarts from the first
                    // page.
                    if (_isModifying)
                    {
                        await _view.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await _view.DisplayAlert(Lang.CreatedLocale, Lang.WaitForLocaleValidation, "Ok");
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore = null;
                        DorteTecModel.Instance.DBLocali.CurrentLocale = null;
                        DorteTecModel.Instance.Uid = "";
                        DorteTecModel.Instance.K = "";

                        DorteTecModel.Instance.FirstPage.RestartAfterFinishLocale();
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    await _view.DisplayAlert(Lang.Error, "", "Ok");
                    ToRiepilogoPasti();
                }
            }
            else
            {
                // Too few discounts: the user is told the constraint and stays on the summary.
                await _view.DisplayAlert(Lang.BeforeNext, Lang.DiscontConstraints, "Ok");
                ToRiepilogoPasti();
            }
        }

        /// <summary>
        /// Counts discounts per day: for each Pasto, each of its days adds one if it has a
        /// percentage and one if it has an alternative discount; text-only discounts add nothing.
        /// The total must exceed 5. One Pasto at 20% on all seven days gives 7 and passes. One at
        /// 20% on Mon and Tue plus one alternative on Wed, Thu and Fri gives 2+3=5 and fails.
        /// </summary>
        private bool CheckSconti()
        {
            int numberOfScontiPercentuali = 0;
            int numberOfScontiAlternativi = 0;

            foreach (Pasto p in DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti)
            {
                foreach (GIORNO g in p.Giorni)
                {
                    if (p.ScontoPercentuale > 0)
                    {
                        numberOfScontiPercentuali++;
                    }
                    if (p.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
                    {
                        numberOfScontiAlternativi++;
                    }
                }
            }

            int totalSconti = numberOfScontiPercentuali + numberOfScontiAlternativi;
                    
            if (totalSconti > 5)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds AllPasti from the locale's Pasti with GIORNO.Undefined as the day argument; it
        /// is async only so it can show an alert on failure.
        /// </summary>
        private async void UpdateAllPasti()
        {
            try
            {
                DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti.ToViewModels(GIORNO.Undefined, AllPasti);
            }
            catch (Exception ex)
            {
                ex.ToString();
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Hides both views and the menu and shows the loader; callers must later return to the
        /// summary or navigate away.
        /// </summary>
        private void Load()
        {
            _view.TopToolbar.menu.IsVisible = false;
            _view.riepilogoPastiView.IsVisible = false;
            _view.loginLoader.IsVisible = true;
            _view.creaPastoView.IsVisible = false;       
        }

        /// <summary>
        /// Makes the summary the visible view, with menu text End so ClickedFine routes to Finish.
        /// </summary>
        private void ToRiepilogoPasti()
        {
            _view.TopToolbar.title.Text = Lang.YourDiscounts;
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == "Android" ? "\uF078" : "\uE5E0";
            _view.TopToolbar.title.FontSize = 25;
            // The list height is sized to its rows, 70 per Pasto, so 3 discounts give a height of
            // 210.
            _view.riepilogoPasti.HeightRequest = DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti.Count * 70;
            _view.riepilogoPastiView.IsVisible = true;
            _view.loginLoader.IsVisible = false;
            _view.creaPastoView.IsVisible = false;
            _view.TopToolbar.menu.IsVisible = true;
            _view.TopToolbar.menu.Text = Lang.End;

            UpdateAllPasti();
        }

        /// <summary>
        /// Switches to the form, with menu text Done so ClickedFine routes to CompletaPasto. The
        /// form fields are not reset here, so earlier input stays.
        /// </summary>
        private void ToCreaPasto(object sender, EventArgs e)
        {
            _view.TopToolbar.title.Text = Lang.AddDiscount;
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == "Android" ? "\uF053" : "\uE5E0";
            _view.TopToolbar.title.FontSize = 20;

            _view.riepilogoPastiView.IsVisible = false;
            _view.loginLoader.IsVisible = false;
            _view.creaPastoView.IsVisible = true;
            HideTutorial();
            _view.TopToolbar.menu.IsVisible = true;
            _view.TopToolbar.menu.Text = Lang.Done;
        } 

        /// <summary>
        /// Checking one meal unchecks the other three, so they behave like radio buttons, and
        /// reloads the alternatives for that meal. The handlers fired by those unchecks do nothing
        /// because their box is now unchecked. Unchecking never selects another meal, so none may
        /// be checked, which ManageTipoPasto rejects.
        /// </summary>
        private void CenaSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.selectPastoLayout.cenaCheckbox.IsChecked == true)
            {
                _view.selectPastoLayout.colazioneCheckbox.IsChecked = false;
                _view.selectPastoLayout.pranzoCheckbox.IsChecked = false;
                _view.selectPastoLayout.aperitivoCheckbox.IsChecked = false;
                ScontiAlternativi.PopulateScontiAlternativi(TIPO_PASTO.Cena);
            }
        }

        private void AperitivoSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.selectPastoLayout.aperitivoCheckbox.IsChecked == true)
            {
                _view.selectPastoLayout.colazioneCheckbox.IsChecked = false;
                _view.selectPastoLayout.pranzoCheckbox.IsChecked = false;
                _view.selectPastoLayout.cenaCheckbox.IsChecked = false;
                ScontiAlternativi.PopulateScontiAlternativi(TIPO_PASTO.Aperitivo);
            }
        }

        private void PranzoSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.selectPastoLayout.pranzoCheckbox.IsChecked == true)
            {
                _view.selectPastoLayout.colazioneCheckbox.IsChecked = false;
                _view.selectPastoLayout.aperitivoCheckbox.IsChecked = false;
                _view.selectPastoLayout.cenaCheckbox.IsChecked = false;
                ScontiAlternativi.PopulateScontiAlternativi(TIPO_PASTO.Pranzo);
            }
        }

        private void ColazioneSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.selectPastoLayout.colazioneCheckbox.IsChecked == true)
            {
                _view.selectPastoLayout.pranzoCheckbox.IsChecked = false;
                _view.selectPastoLayout.aperitivoCheckbox.IsChecked = false;
                _view.selectPastoLayout.cenaCheckbox.IsChecked = false;
                ScontiAlternativi.PopulateScontiAlternativi(TIPO_PASTO.Colazione);
            }
        }
        
        /// <summary>
        /// Builds CurrentPasto from the form in a fixed order. The Id is the next free one in the
        /// current list; then days, meal type and discount are read. The duplicate check comes last
        /// because Exists needs every field set. ManageSconto sets its own ErrorString, except on a
        /// parse failure, which leaves the previous one.
        /// </summary>
        public bool CreaPasto()
        {
            CurrentPasto = new Pasto();
            CurrentPasto.Id = PastoExtensions.GetAvailableID(DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti);

            if (!ManageGiorni())
            {
                ErrorString = Lang.DaysError;
                return false;
            }

            if (!ManageTipoPasto())
            {
                ErrorString = Lang.TipoPastoError;
                return false;
            }

            if (!ManageSconto())
            {
                return false;
            }

            if (CurrentPasto.Exists())
            {
                ErrorString = Lang.PastoAlreadyExistsError;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Priority is picker, then percentage, then text. The unused kinds are zeroed, so each
        /// Pasto stores exactly one kind of discount.
        /// </summary>
        private bool ManageSconto()
        {
            if (_view.scontoAlternativo.SelectedItem != null)
            {
                CurrentPasto.ScontoPercentuale = 0;
                CurrentPasto.ScontoTestuale = "";
                CurrentPasto.ScontoAlternativo = ((string)_view.scontoAlternativo.SelectedItem).ToScontoAlternativo();
                return true;
            }
            else if (!String.IsNullOrWhiteSpace(_view.scontoPercentuale.Text))
            {
                CurrentPasto.ScontoAlternativo = SCONTO_ALTERNATIVO.Undefined;
                CurrentPasto.ScontoTestuale = "";

                try
                {
                    // double.Parse follows the current culture, so whether "12,5" or "12.5" parses
                    // depends on the device locale.
                    CurrentPasto.ScontoPercentuale = double.Parse(_view.scontoPercentuale.Text);
                }
                catch (Exception)
                {
                    return false;
                }

                // The allowed range is 10 to 100 inclusive: 5 and 150 are rejected, 10 and 100 are
                // accepted.
                if (CurrentPasto.ScontoPercentuale < 10 || CurrentPasto.ScontoPercentuale > 100)
                {
                    ErrorString = Lang.PercentageDiscountError;
                    return false;
                }

                return true;
            }
            else if (!String.IsNullOrWhiteSpace(_view.scontoTestuale.Text))
            {
                CurrentPasto.ScontoAlternativo = SCONTO_ALTERNATIVO.Undefined;
                CurrentPasto.ScontoPercentuale = 0;
                CurrentPasto.ScontoTestuale = _view.scontoTestuale.Text;
                return true;
            }
            else
            {
                // No discount was entered in any of the three inputs.
                ErrorString = Lang.Error;
                return false;
            }
            
        }

        /// <summary>
        /// Checks each meal box in turn, so a later match would win. The checkbox handlers keep at
        /// most one checked, and Team apps override the result with Tutti.
        /// </summary>
        private bool ManageTipoPasto()
        {
            if (_view.selectPastoLayout.colazioneCheckbox.IsChecked == true)
                CurrentPasto.TipoPasto = TIPO_PASTO.Colazione;

            if (_view.selectPastoLayout.pranzoCheckbox.IsChecked == true)
                CurrentPasto.TipoPasto = TIPO_PASTO.Pranzo;

            if (_view.selectPastoLayout.aperitivoCheckbox.IsChecked == true)
                CurrentPasto.TipoPasto = TIPO_PASTO.Aperitivo;

            if (_view.selectPastoLayout.cenaCheckbox.IsChecked == true)
                CurrentPasto.TipoPasto = TIPO_PASTO.Cena;

            if (DorteTecModel.Instance.AppType == AppType.Team)
            {
                CurrentPasto.TipoPasto = TIPO_PASTO.Tutti;
            }

            // If no box is checked and the app is not Team, TipoPasto keeps the value given by new
            // Pasto(), and Undefined fails here.
            if (CurrentPasto.TipoPasto == TIPO_PASTO.Undefined)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Adds each checked day and removes each unchecked one; fails when no day is left.
        /// </summary>
        private bool ManageGiorni()
        {
            if (_view.giornoSelectorLayout.lunediCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Lun);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Lun);

            if (_view.giornoSelectorLayout.martediCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Mar);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Mar);

            if (_view.giornoSelectorLayout.mercolediCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Mer);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Mer);

            if (_view.giornoSelectorLayout.giovediCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Gio);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Gio);

            if (_view.giornoSelectorLayout.venerdiCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Ven);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Ven);

            if (_view.giornoSelectorLayout.sabatoCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Sab);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Sab);

            if (_view.giornoSelectorLayout.domenicaCheckbox.IsChecked == true)
                CurrentPasto.AddGiorno(GIORNO.Dom);
            else
                CurrentPasto.RemoveGiorno(GIORNO.Dom);

            if (CurrentPasto.Giorni.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the reason for the last failed CreaPasto, or null if none has failed yet.
        /// </summary>
        public string GetErrorMessage()
        {
            return ErrorString;
        }

        /// <summary>
        /// The toolbar back button follows the same path as the hardware back button.
        /// </summary>
        private void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// Precedence is tutorial, then summary, then form. Back on the tutorial hides it; on the
        /// summary it closes the modal without saving; on the form it returns to the list without
        /// adding the Pasto.
        /// </summary>
        public void OnBackPressed()
        {
            if (_view.tutorial.IsVisible == true)
            {
                ShowHideTutorial(null, null);
            }
            else if (_view.riepilogoPastiView.IsVisible == true)
            {
                _view.Navigation.PopModalAsync();
            }
            else if (_view.creaPastoView.IsVisible == true)
            {
                ToRiepilogoPasti();
            }
        }
    }

}
