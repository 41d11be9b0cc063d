/*
 * Extension methods that turn Locale records into display strings, filtered lists and observable
 * view models for the UI. The two *View methods remove duplicate enum values and join their labels
 * with commas. The filter methods do case-insensitive substring matching. ToViewModels works out
 * the best discount per meal type for each locale, applies an optional day and meal filter, and
 * then fills a LocaleViewModel with address, distance and platform-specific icons. The list-taking
 * methods skip null entries and build a new collection rather than changing their input. Distance
 * display depends on the shared DorteTecModel.Instance.HasLocalized flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorteTec.Database.Model;
using DorteTec.Services;
using DorteTec.Views.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class LocaleExtensions
    {
        public static string GetTipiCucinaView(this Locale locale)
        {
            // Removes duplicate cuisine types and keeps the order in which each first appears, so
            // [A, B, A] yields the labels of A and B once each.
            List<TIPO_CUCINA> lista = new List<TIPO_CUCINA>();
            foreach (TIPO_CUCINA item in locale.TipiCucina)
            {
                if (!lista.Contains(item))
                {
                    lista.Add(item);
                }
            }
            string view = "";
            foreach (TIPO_CUCINA item in lista)
            {
                view += item.Stringify() + ", ";
            }
            // Cuts the trailing ", " left by the loop; with no cuisines the string stays empty and
            // the method returns "".
            if (view.Length >= 2)
            {
                view = view.Remove(view.Length - 2);
            }
            return view;
        }

        public static string GetCategorieAttivitaView(this Locale locale)
        {
            // Same deduplicate-then-join approach as GetTipiCucinaView, applied to the business
            // categories.
            List<CATEGORIA_ATTIVITA> lista = new List<CATEGORIA_ATTIVITA>();
            foreach (CATEGORIA_ATTIVITA item in locale.Categorie)
            {
                if (!lista.Contains(item))
                {
                    lista.Add(item);
                }
            }
            string view = "";
            foreach (CATEGORIA_ATTIVITA item in lista)
            {
                view += item.Stringify() + ", ";
            }
            if (view.Length >= 2)
            {
                view = view.Remove(view.Length - 2);
            }
            return view;
        }

        /// <summary>
        /// Matches the text anywhere in the business name, ignoring case; an empty text matches
        /// every non-null locale because IndexOf returns 0 for it.
        /// </summary>
        public static List<Locale> FilterByNomeLocale(this List<Locale> allLocale, string text)
        {
            List<Locale> filtered = new List<Locale>();
            foreach (Locale item in allLocale)
            {
                if (item != null)
                {
                    if (item.NomeAttività.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        filtered.Add(item);
                    }
                }
            }
            return filtered;
        }

        /// <summary>
        /// A locale matches if the text appears, ignoring case, in its name, district, street or
        /// town, or in the label of any of its cuisines or categories.
        /// </summary>
        public static List<Locale> FilterByText(this List<Locale> allLocale, string text)
        {
            List<Locale> filtered = new List<Locale>();
            foreach (Locale item in allLocale)
            {
                if (item != null)
                {
                    if (item.NomeAttività.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                        || item.Quartiere.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                        || item.Via.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                        || item.Localita.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                        || item.TipiCucina.Any(x => x.Stringify().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                        || item.Categorie.Any(x => x.Stringify().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        filtered.Add(item);
                    }
                }
            }
            return filtered;
        }

        /// <summary>
        /// Builds one view model per kept locale. A locale is dropped if a specific day is given
        /// and it has no meals that day, or if a meal filter is given and none of those meal types
        /// has a discount.
        /// </summary>
        public static ObservableCollection<LocaleViewModel> ToViewModels(this List<Locale> allLocale, Location yourLocation, GIORNO giorno = GIORNO.Tutti, List<TIPO_PASTO> pastiFilter = null)
        {
            ObservableCollection<LocaleViewModel> viewModels = new ObservableCollection<LocaleViewModel>();

            foreach (Locale locale in allLocale)
            {
                if (locale != null)
                {
                    Pasto maxSconto;
                    Pasto maxScontoColazione;
                    Pasto maxScontoPranzo;
                    Pasto maxScontoAperitivo;
                    Pasto maxScontoCena;
                    // Undefined and Tutti both mean no day filter, so every meal counts. For a
                    // real day, only meals whose Giorni include it are used for the maxima.
                    if (giorno != GIORNO.Undefined && giorno != GIORNO.Tutti)
                    {
                        // A locale with no meals on the requested day is left out of the result
                        // entirely.
                        if (!locale.Pasti.Any(i => i.Giorni.Contains(giorno)))
                            continue;
                        // Undefined is passed for the overall best discount; the next four calls
                        // give the best discount for each meal type.
                        maxSconto = locale.Pasti.Where(i => i.Giorni.Contains(giorno)).ToList().GetHighestSconto(TIPO_PASTO.Undefined);
                        maxScontoColazione = locale.Pasti.Where(i => i.Giorni.Contains(giorno)).ToList().GetHighestSconto(TIPO_PASTO.Colazione);
                        maxScontoPranzo = locale.Pasti.Where(i => i.Giorni.Contains(giorno)).ToList().GetHighestSconto(TIPO_PASTO.Pranzo);
                        maxScontoAperitivo = locale.Pasti.Where(i => i.Giorni.Contains(giorno)).ToList().GetHighestSconto(TIPO_PASTO.Aperitivo);
                        maxScontoCena = locale.Pasti.Where(i => i.Giorni.Contains(giorno)).ToList().GetHighestSconto(TIPO_PASTO.Cena);
                    }
                    else
                    {
                        maxSconto = locale.Pasti.GetHighestSconto(TIPO_PASTO.Undefined);
                        maxScontoColazione = locale.Pasti.GetHighestSconto(TIPO_PASTO.Colazione);
                        maxScontoPranzo = locale.Pasti.GetHighestSconto(TIPO_PASTO.Pranzo);
                        maxScontoAperitivo = locale.Pasti.GetHighestSconto(TIPO_PASTO.Aperitivo);
                        maxScontoCena = locale.Pasti.GetHighestSconto(TIPO_PASTO.Cena);
                    }
                    string maxScontoString = maxSconto.GetScontoAsString();
                    int pesoMaxSconto = maxSconto.GetPeso();
                    string pastoMaxScontoString = maxSconto.GetTipoPastoAsIcon();
                    string maxScontoColazioneString = maxScontoColazione.GetScontoAsString();
                    int pesoMaxScontoColazione = maxScontoColazione.GetPeso();
                    string maxScontoPranzoString = maxScontoPranzo.GetScontoAsString();
                    int pesoMaxScontoPranzo = maxScontoPranzo.GetPeso();
                    string maxScontoAperitivoString = maxScontoAperitivo.GetScontoAsString();
                    int pesoMaxScontoAperitivo = maxScontoAperitivo.GetPeso();
                    string maxScontoCenaString = maxScontoCena.GetScontoAsString();
                    int pesoMaxScontoCena = maxScontoCena.GetPeso();

                    // Keeps the locale if at least one requested meal type has a discount string
                    // other than "-". For example, with filter [Pranzo, Cena], Pranzo "-" and Cena
                    // "20%", the locale stays.
                    if (pastiFilter != null && pastiFilter.Count > 0)
                    {
                        bool remove = true;
                        foreach (TIPO_PASTO pasto in pastiFilter)
                        {
                            // Meal types without a case here do not count, so a filter holding
                            // only such values removes every locale.
                            switch (pasto)
                            {
                                case TIPO_PASTO.Colazione:
                                    if (maxScontoColazioneString != "-")
                                        remove = false;
                                    break;
                                case TIPO_PASTO.Pranzo:
                                    if (maxScontoPranzoString != "-")
                                        remove = false;
                                    break;
                                case TIPO_PASTO.Aperitivo:
                                    if (maxScontoAperitivoString != "-")
                                        remove = false;
                                    break;
                                case TIPO_PASTO.Cena:
                                    if (maxScontoCenaString != "-")
                                        remove = false;
                                    break;
                            }
                        }
                        if (remove)
                            continue;
                    }

                    LocaleViewModel viewModel = new LocaleViewModel()
                    {
                        Id = locale.IdLocale,
                        Immagine = locale.Immagine,
                        NomeAttività = locale.NomeAttività,
                        Latitudine = locale.Latitudine,
                        Longitudine = locale.Longitudine,
                        Localita = locale.Localita,
                        Area = locale.Area,
                        Quartiere = locale.Quartiere + ", " + locale.Via.GetIndirizzoForView(),
                        Nazione = locale.Nazione,
                        MaxSconto = maxScontoString,
                        PesoMaxSconto = pesoMaxSconto,
                        PastoMaxSconto = pastoMaxScontoString,
                        MaxScontoColazione = maxScontoColazioneString,
                        PesoMaxScontoColazione = pesoMaxScontoColazione,
                        IconaColazione = Device.RuntimePlatform == Device.Android ? "\uF7B6" : "\uE541",
                        MaxScontoPranzo = maxScontoPranzoString,
                        PesoMaxScontoPranzo = pesoMaxScontoPranzo,
                        IconaPranzo = Device.RuntimePlatform == Device.Android ? "\uF291" : "\uF1F5",
                        MaxScontoAperitivo = maxScontoAperitivoString,
                        PesoMaxScontoAperitivo = pesoMaxScontoAperitivo,
                        IconaAperitivo = Device.RuntimePlatform == Device.Android ? "\uF57B" : "\uE540",
                        MaxScontoCena = maxScontoCenaString,
                        PesoMaxScontoCena = pesoMaxScontoCena,
                        IconaCena = Device.RuntimePlatform == Device.Android ? "\uF2E7" : "\uE56C"
                };
                    // Without a known user position the distance is 0, so sorting by distance puts
                    // such locales in input order.
                    if (yourLocation != null)
                    {
                        viewModel.Distanza = Localization.GetDistance(locale.Latitudine, locale.Longitudine, yourLocation);
                    }
                    else
                    {
                        viewModel.Distanza = 0;
                    }
                    // The distance text is shown only when the shared model reports localization.
                    // It uses one decimal place, so 3.46 becomes "3.5 km", with the decimal
                    // separator taken from the current culture.
                    if (Models.DorteTecModel.Instance.HasLocalized)
                    {
                        viewModel.DistanzaView = $"{viewModel.Distanza:0.0}" + " km";
                    }
                    else      
                    {
                        viewModel.DistanzaView = "";
                    }
                    viewModels.Add(viewModel);
                }
            }
            return viewModels;
        }

        /// <summary>
        /// True if the locale has any of these eight categories, however many other categories it
        /// also has.
        /// </summary>
        public static bool NeedsScontoPercentuale(this Locale locale)
        {
            return locale.Categorie.Contains(CATEGORIA_ATTIVITA.Ristorante)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.Pizzeria)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.Pub)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.FastFood)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.Trattoria)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.Osteria)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.Enoteca)
                     || locale.Categorie.Contains(CATEGORIA_ATTIVITA.Bistrot);
        }
    }
}
