/*
 * Extension helpers for the Pasto model: they rank a Pasto's discount by a numeric weight, turn it
 * into display text and PastoViewModel instances, manage its set of days, and pick the Pasto that
 * applies to a given DateTime. A Pasto's discount comes from one of three fields, always checked
 * in the same order: the alternative enum first, then the free text, then the percentage.
 * GetScontoAsString, GetPeso and ToViewModel each repeat that order, and GetPeso feeds
 * GetHighestSconto. Exists and GetExactPastoByDateTime read the shared DorteTecModel.Instance
 * singleton, so they depend on its current locale and app type.
 */
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Views.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class PastoExtensions
    {
        /// <summary>
        /// Returns the Best Pasto Pasto or null if none
        /// </summary>
        /// <param name="tipoPasto">If setted the find only for a specific Pasto</param>
        /// <returns></returns>
        public static Pasto GetHighestSconto(this List<Pasto> pasti, TIPO_PASTO tipoPasto = TIPO_PASTO.Undefined)
        {
            if (pasti.Count < 1)
                return null;

            Pasto highestSconto = null;

            if (tipoPasto == TIPO_PASTO.Undefined)
                highestSconto = pasti.First();
            else
                highestSconto = pasti.Where(p => p.TipoPasto == tipoPasto).FirstOrDefault();

            int max = highestSconto.GetPeso();

            foreach (var pasto in pasti)
            {
                int peso = pasto.GetPeso();
                if (peso > max)
                    if (tipoPasto == TIPO_PASTO.Undefined || tipoPasto == pasto.TipoPasto)
                    {
                        highestSconto = pasto;
                        max = peso;
                    }
            }

            return highestSconto;
        }



        /// <summary>
        /// Uses the same precedence as GetPeso, so the text shown matches the value that was
        /// weighed. A null Pasto shows "-".
        /// </summary>
        public static string GetScontoAsString(this Pasto pasto)
        {
            if (pasto == null)
                return "-";

            if (pasto.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
                return pasto.ScontoAlternativo.Stringify();
            else
                if (!string.IsNullOrWhiteSpace(pasto.ScontoTestuale))
                return pasto.ScontoTestuale;
            else
                return pasto.ScontoPercentuale.StringifySconto();
        }

        /// <summary>
        /// Dispatches to the matching GetPeso overload in ScontoExtensions. A percentage becomes
        /// its integer value, so a 10% discount (weight 10) outranks every alternative discount (at
        /// most 9), and named text discounts default to 5.
        /// </summary>
        public static int GetPeso(this Pasto pasto)
        {
            if (pasto == null)
                return 0;

            if (pasto.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
                return pasto.ScontoAlternativo.GetPeso();
            else
                if (!string.IsNullOrWhiteSpace(pasto.ScontoTestuale))
                return pasto.ScontoTestuale.GetPeso();
            else
                return pasto.ScontoPercentuale.GetPeso();
        }

        /// <summary>
        /// Builds a new collection in input order; the overload further down updates an existing
        /// collection in place instead.
        /// </summary>
        public static ObservableCollection<PastoViewModel> ToViewModels(this List<Pasto> pasti)
        {
            var result = new ObservableCollection<PastoViewModel>();

            foreach (var pasto in pasti)
            {
                result.Add(pasto.ToViewModel());
            }

            return result;
        }

        /// <summary>
        /// IsPercentuale is true for the percentage field and for free text containing "%".
        /// Example: ScontoPercentuale 20 with no alternative and no text gives Sconto "20%" and
        /// IsPercentuale true.
        /// </summary>
        public static PastoViewModel ToViewModel(this Pasto pasto)
        {
            var sconto = "";
            var isPercentuale = false;

            if (pasto.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
            {
                isPercentuale = false;
                sconto = pasto.ScontoAlternativo.Stringify();
            }
            else if (!string.IsNullOrWhiteSpace(pasto.ScontoTestuale))
            {
                if (pasto.ScontoTestuale.Contains("%"))
                    isPercentuale = true;
                else
                    isPercentuale = false;

                sconto = pasto.ScontoTestuale;
            }
            else
            {
                isPercentuale = true;
                sconto = pasto.ScontoPercentuale.ToString() + "%";
            }

            var vm = new PastoViewModel
            {
                Id = pasto.Id,
                Sconto = sconto,
                TipoPasto = pasto.TipoPasto.ToString(),
                Giorni = pasto.GetGiorniAsString(),
                IsPercentuale = isPercentuale,
                Icon = pasto.GetTipoPastoAsIcon()
            };

            return vm;
        }

        /// <summary>
        /// True when the current locale already has a Pasto of the same TipoPasto on any day this
        /// one uses. The Id is not compared, so a Pasto already in that list matches itself. Empty
        /// Giorni gives false.
        /// </summary>
        public static bool Exists(this Pasto newPasto)
        {
            foreach (var giorno in newPasto.Giorni)
            {
                if (DorteTecModel.Instance.DBLocali.CurrentLocale.Pasti.Any(x => x.TipoPasto == newPasto.TipoPasto && x.Giorni.Contains(giorno)))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Puts a space before every day, so [Lun, Mer] becomes " Lun Mer" and an empty list gives
        /// "".
        /// </summary>
        public static string GetGiorniAsString(this Pasto pasto)
        {
            string result = "";
            foreach (var giorno in pasto.Giorni)
            {
                result += " " + giorno.ToString();
            }
            return result;
        }

        /// <summary>
        /// The Contains check keeps each day in Giorni at most once.
        /// </summary>
        public static void AddGiorno(this Pasto pasto, GIORNO giorno)
        {
            if (!pasto.Giorni.Contains(giorno))
                pasto.Giorni.Add(giorno);
        }

        public static void RemoveGiorno(this Pasto pasto, GIORNO giorno)
        {
            if (pasto.Giorni.Contains(giorno))
                pasto.Giorni.Remove(giorno);
        }

        /// <summary>
        /// Returns a glyph from the platform's icon font: one code point on Android, another
        /// elsewhere. Any TipoPasto outside these four cases gives "".
        /// </summary>
        public static string GetTipoPastoAsIcon(this Pasto pasto)
        {
            var icon = "";

            switch (pasto.TipoPasto)
            {
                case TIPO_PASTO.Colazione:
                    icon = Device.RuntimePlatform == "Android" ? "\uf7b6" : "\ue541";
                    break;

                case TIPO_PASTO.Pranzo:
                    icon = Device.RuntimePlatform == "Android" ? "\uf291" : "\uf1f5";
                    break;

                case TIPO_PASTO.Aperitivo:
                    icon = Device.RuntimePlatform == "Android" ? "\uf57b" : "\ue540";
                    break;

                case TIPO_PASTO.Cena:
                    icon = Device.RuntimePlatform == "Android" ? "\uf2e7" : "\ue56c";
                    break;
            }

            return icon;
        }

        /// <summary>
        /// Appends all seven days without the Contains check that AddGiorno makes, so days already
        /// in Giorni end up listed twice.
        /// </summary>
        public static void AddAllDays(this Pasto pasto)
        {
            pasto.Giorni.Add(GIORNO.Lun);
            pasto.Giorni.Add(GIORNO.Mar);
            pasto.Giorni.Add(GIORNO.Mer);
            pasto.Giorni.Add(GIORNO.Gio);
            pasto.Giorni.Add(GIORNO.Ven);
            pasto.Giorni.Add(GIORNO.Sab);
            pasto.Giorni.Add(GIORNO.Dom);
        }

        /// <summary>
        /// Maps the .NET DayOfWeek to GIORNO, then keeps in their original order only the Pasti
        /// whose Giorni contain that day.
        /// </summary>
        public static List<Pasto> GetPastiByDateTime(this List<Pasto> Pasti, DateTime time)
        {
            var day = time.DayOfWeek;

            GIORNO giorno;

            switch(day)
            {
                case DayOfWeek.Monday:
                    giorno = GIORNO.Lun;
                    break;
                case DayOfWeek.Tuesday:
                    giorno = GIORNO.Mar;
                    break;
                case DayOfWeek.Wednesday:
                    giorno = GIORNO.Mer;
                    break;
                case DayOfWeek.Thursday:
                    giorno = GIORNO.Gio;
                    break;
                case DayOfWeek.Friday:
                    giorno = GIORNO.Ven;
                    break;
                case DayOfWeek.Saturday:
                    giorno = GIORNO.Sab;
                    break;
                case DayOfWeek.Sunday:
                    giorno = GIORNO.Dom;
                    break;
                default:
                    giorno = GIORNO.Undefined;
                    break;
            }

            List<Pasto> result = new List<Pasto>();
            foreach (var pasto in Pasti)
            {
                if (pasto.Giorni.Contains(giorno))
                    result.Add(pasto);
            }

            return result;
        }

        /// <summary>
        /// In the Team app the hour is ignored and the first Pasto of that day is returned.
        /// Otherwise the hour picks the meal: 0–11 Colazione, 12–16 Pranzo, 17–19 Aperitivo, 20–23
        /// Cena. Example: 16:59 has Hour 16 and gives Pranzo; 19:30 gives Aperitivo. Find returns
        /// null when the day has no Pasto of that type.
        /// </summary>
        public static Pasto GetExactPastoByDateTime(this List<Pasto> Pasti, DateTime time)
        {
            var listGiorno = GetPastiByDateTime(Pasti, time);

            if(DorteTecModel.Instance.AppType == AppType.Team)
            {
                return listGiorno.FirstOrDefault();
            }

            if (time.Hour < 12)
            {
                return listGiorno.Find(x => x.TipoPasto == TIPO_PASTO.Colazione);
            }
            if (time.Hour >= 12 && time.Hour <= 16)
            {
                return listGiorno.Find(x => x.TipoPasto == TIPO_PASTO.Pranzo);
            }
            if (time.Hour > 16 && time.Hour <= 19)
            {
                return listGiorno.Find(x => x.TipoPasto == TIPO_PASTO.Aperitivo);
            }
            if (time.Hour > 19)
            {
                return listGiorno.Find(x => x.TipoPasto == TIPO_PASTO.Cena);
            }

            return null;
        }

        /// <summary>
        /// Syncs an existing ObservableCollection in place, so bound views get add and remove
        /// notifications rather than a new collection. Pasti on the given day are added, or all
        /// Pasti when giorno is Undefined. Entries whose Id is already present are kept as they
        /// are, not rebuilt. New entries go at the end, so they are sorted by TipoPasto only among
        /// those added in the same call.
        /// </summary>
        public static void ToViewModels(this List<Pasto> allPasti, GIORNO giorno, ObservableCollection<PastoViewModel> result)
        {
            // OrderBy is deferred, so every Any below runs the query again over the current
            // allPasti.
            var originalList = allPasti.OrderBy(x => x.TipoPasto);

            foreach (var pasto in originalList)
            {
                if (pasto.Giorni.Contains(giorno))
                {
                    if (!result.Any(x => x.Id == pasto.Id))
                        result.Add(pasto.ToViewModel());
                }
                else if(giorno==GIORNO.Undefined && !result.Any(x => x.Id == pasto.Id))
                    result.Add(pasto.ToViewModel());
            }

            // Removing from result while enumerating it would throw, so the removal pass iterates
            // over this snapshot.
            var temp = result.ToArray();
            // Remove non più esistenti
            foreach (var pasto in temp)
            {
                if (giorno == GIORNO.Undefined)
                {
                    if (!originalList.Any(x => x.Id == pasto.Id))
                        result.Remove(pasto);
                }
                else
                {
                    if (!originalList.Any(x => x.Giorni.Contains(giorno) && x.Id == pasto.Id))
                        result.Remove(pasto);
                }
            }

            // An empty result gets a "Nessuno" placeholder with no Id. On a later call the removal
            // pass drops it unless some Pasto has the same Id.
            if (result.Count == 0)
                result.Add(new PastoViewModel { TipoPasto = "Nessuno" });
        }

        /// <summary>
        /// Returns one more than the largest numeric Id, so Ids "3" and "7" give "8" and an empty
        /// list gives "1". Every Id must parse as an int, or int.Parse throws.
        /// </summary>
        public static string GetAvailableID(this List<Pasto> pasti)
        {
            var max = 0;

            foreach (var pasto in pasti)
            {
                var id = int.Parse(pasto.Id);
                if (id > max)
                    max = id;
            }

            return (max + 1).ToString();
        }
    }
}
