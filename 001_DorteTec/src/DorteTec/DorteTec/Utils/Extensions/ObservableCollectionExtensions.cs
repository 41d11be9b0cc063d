/*
 * Extension methods on ObservableCollection that feed list views: one refills a string collection
 * with the labels of the alternative discounts offered for a given meal type, and two overloads of
 * Order return LocaleViewModel items sorted by distance or by a discount weight.
 * PopulateScontiAlternativi changes the collection in place. Both Order overloads leave the source
 * untouched and return a new sequence. The string overload puts the items of one locality first.
 * The TIPO_PASTO overload picks which discount weight to sort by.
 */
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Views.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DorteTec.Utils.Extensions {
    public static class ObservableCollectionExtensions {
        /// <summary>
        /// Rebuilds the list from scratch on every call, so its contents depend only on filter and
        /// never on what was there before. The labels come from Stringify on each
        /// SCONTO_ALTERNATIVO value, and each case adds them in the order written, which is the
        /// order a bound view will show.
        /// </summary>
        public static void PopulateScontiAlternativi(
                this ObservableCollection<string> scontiAlternativi,
                TIPO_PASTO filter = TIPO_PASTO.Undefined
            ) {
            // Clearing first keeps repeated calls from piling up entries. Since this is an
            // ObservableCollection, the Clear and each following Add raise their own change
            // notification.
            scontiAlternativi.Clear();

            switch (filter) {
                case TIPO_PASTO.Colazione:
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Dolcetto.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Spremuta.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Focaccia.Stringify());
                    break;
                // Pranzo and Cena currently list the same eighteen entries in the same order.
                // Editing one case leaves the other as it is.
                case TIPO_PASTO.Pranzo:
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Antipasto.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.DrinkOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.CaliceOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.CaliceODrink.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.BirraOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.BirraODrink.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Panino.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Patatine.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondaPizza.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Tagliere.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoTagliere.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoPanino.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoKebab.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoPaninoMeta.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoKebabMeta.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.PizzaNutella.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Dolce.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Gelato.Stringify());
                    break;
                // Aperitivo is the only case offering PiattoAperitivo, SecondoPiattoAperitivo and
                // Stuzzichino.
                case TIPO_PASTO.Aperitivo:
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.DrinkOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.CaliceOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.CaliceODrink.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.BirraOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.BirraODrink.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.PiattoAperitivo.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoPiattoAperitivo.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Tagliere.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoTagliere.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Patatine.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Stuzzichino.Stringify());
                    break;
                case TIPO_PASTO.Cena:
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Antipasto.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.DrinkOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.CaliceOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.CaliceODrink.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.BirraOBibita.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.BirraODrink.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Panino.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Patatine.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondaPizza.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Tagliere.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoTagliere.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoPanino.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoKebab.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoPaninoMeta.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.SecondoKebabMeta.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.PizzaNutella.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Dolce.Stringify());
                    scontiAlternativi.Add(SCONTO_ALTERNATIVO.Gelato.Stringify());
                    break;
                default:
                    // Reached for Undefined and for any value without its own case. Enum.GetValues
                    // yields every member in ascending order of its underlying value, so the list
                    // shows all discounts except the five excluded below, in declaration-value
                    // order rather than the curated order of the cases above.
                    foreach (SCONTO_ALTERNATIVO scontoAlternativo in Enum.GetValues(typeof(SCONTO_ALTERNATIVO))) {
                        if (scontoAlternativo != SCONTO_ALTERNATIVO.Undefined &&
                            scontoAlternativo != SCONTO_ALTERNATIVO.Acqua &&
                            scontoAlternativo != SCONTO_ALTERNATIVO.AmaroOCaffe &&
                            scontoAlternativo != SCONTO_ALTERNATIVO.Shot &&
                            scontoAlternativo != SCONTO_ALTERNATIVO.Bibita)
                            scontiAlternativi.Add(scontoAlternativo.Stringify());
                    }
                    break;
            }
        }

        #region Orders
        /// <summary>
        /// Splits the items into those whose Localita equals localita and all others, sorts each
        /// group by the chosen key, and puts the matching group first. Matching is ordinary string
        /// equality, so it is case-sensitive. Example with localita "Milano" and OrderBy.Distanza:
        /// A(Milano, 5), B(Roma, 1), C(Milano, 2) comes out as C, A, B, because B is the nearest
        /// but lies outside the locality.
        /// </summary>
        public static IEnumerable<LocaleViewModel> Order(
                this ObservableCollection<LocaleViewModel> toOrder,
                OrderBy orderField,
                string localita
            ) {

            // ToList takes snapshots of both groups when the method is called, so items added to
            // the collection later are absent from the returned sequence, even though the sorting
            // itself is deferred.
            var listLocale = toOrder.Where(x => x.Localita == localita).ToList();
            var listNotLocale = toOrder.Where(x => x.Localita != localita).ToList();

            switch (orderField) {
                case OrderBy.Distanza:
                    // OrderBy and OrderByDescending are stable, so items with equal keys keep
                    // their original relative order within each group.
                    return listLocale.OrderBy(x => x.Distanza).Concat(listNotLocale.OrderBy(x => x.Distanza));
                case OrderBy.ScontoMigliore:
                    return listLocale.OrderByDescending(x => x.PesoMaxSconto).Concat(listNotLocale.OrderByDescending(x => x.PesoMaxSconto));
                default:
                    // Any other OrderBy value falls back to the same distance ordering as
                    // Distanza.
                    return listLocale.OrderBy(x => x.Distanza).Concat(listNotLocale.OrderBy(x => x.Distanza));
            }
        }

        /// <summary>
        /// Unlike the string overload, this one does no grouping and reads the live collection, so
        /// the sort runs when the result is first enumerated and reflects the collection at that
        /// moment. A call with only orderField resolves here, with tipoPasto Undefined.
        /// </summary>
        public static IEnumerable<LocaleViewModel> Order(
                this ObservableCollection<LocaleViewModel> toOrder,
                OrderBy orderField,
                TIPO_PASTO tipoPasto = TIPO_PASTO.Undefined
            ) {
            switch (orderField) {
                case OrderBy.Distanza:
                    // tipoPasto is ignored for distance ordering.
                    return toOrder.OrderBy(x => x.Distanza);
                case OrderBy.ScontoMigliore:
                    // The meal type picks which per-meal weight to sort by, from highest to
                    // lowest.
                    switch (tipoPasto) {
                        case TIPO_PASTO.Colazione:
                            return toOrder.OrderByDescending(x => x.PesoMaxScontoColazione);
                        case TIPO_PASTO.Pranzo:
                            return toOrder.OrderByDescending(x => x.PesoMaxScontoPranzo);
                        case TIPO_PASTO.Aperitivo:
                            return toOrder.OrderByDescending(x => x.PesoMaxScontoAperitivo);
                        case TIPO_PASTO.Cena:
                            return toOrder.OrderByDescending(x => x.PesoMaxScontoCena);
                        // Any TIPO_PASTO value without its own case also lands here and sorts on
                        // the overall weight.
                        default: // Undefined
                            return toOrder.OrderByDescending(x => x.PesoMaxSconto);
                    }
                default:
                    return toOrder.OrderBy(x => x.Distanza);
            }
        }
        #endregion
    }
}
