/*
 * Converts SCONTO_ALTERNATIVO values to and from their Italian display strings, and assigns
 * numeric weights to the three kinds of discount (alternative enum, free text, percentage).
 * PastoExtensions uses these weights to rank discounts. Stringify and ToScontoAlternativo are
 * inverses for the listed values. Every other value falls back to its enum name in both
 * directions, so the round trip still holds for it.
 */
using DorteTec.Database.Model;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Models;
using System;
using System.Linq;

namespace DorteTec.Utils.Extensions
{
    public static class ScontoExtensions
    {
        public static string Stringify(this SCONTO_ALTERNATIVO sconto)
        {
            switch (sconto)
            {
                case SCONTO_ALTERNATIVO.DrinkOBibita:
                    return "Drink o bibita";
                case SCONTO_ALTERNATIVO.CaliceOBibita:
                    return "Calice o bibita";
                case SCONTO_ALTERNATIVO.CaliceODrink:
                    return "Calice o drink";
                case SCONTO_ALTERNATIVO.BirraOBibita:
                    return "Birra o bibita";
                case SCONTO_ALTERNATIVO.BirraODrink:
                    return "Birra o drink";

                case SCONTO_ALTERNATIVO.SecondaPizza:
                    return "2ª pizza";
                case SCONTO_ALTERNATIVO.PizzaNutella:
                    return "Pizza nutella";

                case SCONTO_ALTERNATIVO.AmaroOCaffe:
                    return "Amaro o caffe";
                case SCONTO_ALTERNATIVO.CaffeOAmaro:
                    return "Caffe o amaro";

                case SCONTO_ALTERNATIVO.SecondoPanino:
                    return "2° panino";

                case SCONTO_ALTERNATIVO.SecondoKebab:
                    return "2° kebab";

                case SCONTO_ALTERNATIVO.SecondoTagliere:
                    return "2° tagliere";

                case SCONTO_ALTERNATIVO.PiattoAperitivo:
                    return "Piatto aperitivo";

                case SCONTO_ALTERNATIVO.SecondoPiattoAperitivo:
                    return "2° piatto aperitivo";

                case SCONTO_ALTERNATIVO.Patatine:
                    return "Patatine fritte";

                case SCONTO_ALTERNATIVO.SecondoPaninoMeta:
                    return "2° panino a metà prezzo";

                case SCONTO_ALTERNATIVO.SecondoKebabMeta:
                    return "2° kebab a metà prezzo";
            }


            // Unlisted values, for example Acqua, display as their enum name, which
            // ToScontoAlternativo parses back through Enum.Parse.
            return sconto.ToString();
        }

        public static SCONTO_ALTERNATIVO ToScontoAlternativo(this string sconto)
        {
            switch (sconto)
            {
                case "Drink o bibita":
                    return SCONTO_ALTERNATIVO.DrinkOBibita;
                case "Calice o bibita":
                    return SCONTO_ALTERNATIVO.CaliceOBibita;
                case "Calice o drink":
                    return SCONTO_ALTERNATIVO.CaliceODrink;
                case "Birra o bibita":
                    return SCONTO_ALTERNATIVO.BirraOBibita;
                case "Birra o drink":
                    return SCONTO_ALTERNATIVO.BirraODrink;
                case "2ª pizza":
                    return SCONTO_ALTERNATIVO.SecondaPizza;
                case "Pizza nutella":
                    return SCONTO_ALTERNATIVO.PizzaNutella;
                case "Amaro o caffe":
                    return SCONTO_ALTERNATIVO.AmaroOCaffe;
                case "Caffe o amaro":
                    return SCONTO_ALTERNATIVO.CaffeOAmaro;
                case "2° panino":
                    return SCONTO_ALTERNATIVO.SecondoPanino;
                case "2° kebab":
                    return SCONTO_ALTERNATIVO.SecondoKebab;
                case "2° tagliere":
                    return SCONTO_ALTERNATIVO.SecondoTagliere;

                case "Piatto aperitivo":
                    return SCONTO_ALTERNATIVO.PiattoAperitivo;
                case "2° piatto aperitivo":
                    return SCONTO_ALTERNATIVO.SecondoPiattoAperitivo;
                case "Patatine fritte":
                    return SCONTO_ALTERNATIVO.Patatine;
                case "2° panino a metà prezzo":
                    return SCONTO_ALTERNATIVO.SecondoPaninoMeta;
                case "2° kebab a metà prezzo":
                    return SCONTO_ALTERNATIVO.SecondoKebabMeta;
                default:
                    { 
                        SCONTO_ALTERNATIVO result;
                        try
                        {
                            // Enum.Parse is case-sensitive and also accepts numeric strings such
                            // as "3". A null or unknown name throws, and the catch turns that into
                            // Undefined.
                            result = (SCONTO_ALTERNATIVO)Enum.Parse(typeof(SCONTO_ALTERNATIVO), sconto);
                        }
                        catch (Exception ex)
                        {
                            result = SCONTO_ALTERNATIVO.Undefined;
                        }

                        return result;
                    }
            }
        }

        /// <summary>
        /// Weights run from 0 for coffee, liqueur, water or soft drink, through 7 for food items, 8
        /// for drink pairs and 9 for Antipasto. Any value not listed, Undefined included, gets 5.
        /// </summary>
        public static int GetPeso(this SCONTO_ALTERNATIVO sconto)
        {
            switch (sconto)
            {
                case SCONTO_ALTERNATIVO.CaffeOAmaro:
                    return 0;
                case SCONTO_ALTERNATIVO.Acqua:
                    return 0;
                case SCONTO_ALTERNATIVO.Bibita:
                    return 0;

                case SCONTO_ALTERNATIVO.Dolce:
                    return 7;
                case SCONTO_ALTERNATIVO.AmaroOCaffe:
                    return 0;
                case SCONTO_ALTERNATIVO.CaliceOBibita:
                    return 8;
                case SCONTO_ALTERNATIVO.BirraOBibita:
                    return 8;
                case SCONTO_ALTERNATIVO.DrinkOBibita:
                    return 8;
                case SCONTO_ALTERNATIVO.CaliceODrink:
                    return 8;
                case SCONTO_ALTERNATIVO.SecondaPizza:
                    return 7;
                case SCONTO_ALTERNATIVO.Gelato:
                    return 7;
                case SCONTO_ALTERNATIVO.PizzaNutella:
                    return 7;
                case SCONTO_ALTERNATIVO.Antipasto:
                    return 9;
                case SCONTO_ALTERNATIVO.Panino:
                    return 7;
                case SCONTO_ALTERNATIVO.SecondoPanino:
                    return 7;
                case SCONTO_ALTERNATIVO.SecondoKebab:
                    return 7;

                case SCONTO_ALTERNATIVO.SecondoTagliere:
                    return 7;
                case SCONTO_ALTERNATIVO.Tagliere:
                    return 7;

                case SCONTO_ALTERNATIVO.BirraODrink:
                    return 8;

                case SCONTO_ALTERNATIVO.SecondoPiattoAperitivo:
                    return 7;

                case SCONTO_ALTERNATIVO.SecondoPaninoMeta:
                    return 7;

                case SCONTO_ALTERNATIVO.SecondoKebabMeta:
                    return 7;

                case SCONTO_ALTERNATIVO.PiattoAperitivo:
                    return 7;

            }
            return 5;
        }

        /// <summary>
        /// Looks up the free-text discount by exact name in the shared Pesi table; a name that is
        /// not there gets 5.
        /// </summary>
        public static int GetPeso(this string sconto)
        {
            var option = DorteTecModel.Instance.Pesi.Where(x => x.Nome == sconto).FirstOrDefault();

            if (option != null)
            {
                return option.Valore;
            }

            return 5;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer with ties to even, so 12.5 gives 12 and
        /// 13.5 gives 14. Values outside the int range and NaN throw OverflowException, which is
        /// caught and gives weight 0.
        /// </summary>
        public static int GetPeso(this double sconto)
        {
            try
            {
                var result = Convert.ToInt32(sconto);
                return result;
            }
            catch(Exception ex)
            {
                return 0;
            }
        }
    }
}
