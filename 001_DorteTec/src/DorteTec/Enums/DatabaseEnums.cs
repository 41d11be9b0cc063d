/*
 * Enumerations stored with the database models, split over three namespaces so each sits beside
 * the models that use it.
 */
namespace DorteTec.Database.Model
{
    /// <summary>
    /// Undefined is the first member and so has value 0. That makes it the default of any field of
    /// this type, and the same holds for the other enums that start with Undefined.
    /// </summary>
    public enum TIPO_PASTO { Undefined, Colazione, Pranzo, Aperitivo, Cena, Tutti }

    /// <summary>
    /// Tutti comes after Dom, so the seven days have values 1 to 7.
    /// </summary>
    public enum GIORNO { Undefined, Lun, Mar, Mer, Gio, Ven, Sab, Dom, Tutti }

    public enum CATEGORIA_ATTIVITA { Undefined, Ristorante, Pizzeria, Trattoria, Osteria, Bistrot, Pub, Bar, Enoteca, FastFood, Pasticceria, Gelateria }

    public enum TIPO_CUCINA
    {
        /// <summary>
        /// Names are joined PascalCase words. TipoCucinaExtensions.Stringify splits them into
        /// readable text wherever a lowercase letter is followed by an uppercase one.
        /// </summary>
        Undefined, PiattiTipiciLocali, Mediterranea, Pizza, Carne, Pesce, Sushi, Poke, Ramen, Orientale, Messicana, Peruviana,
        Hamburger, Panini, Kebab, StreetFood, Gourmet, Healthy, Vegetariana, Vegana, PerCeliaci, Dolci, Gelati,
        CoffeeBar, CocktailBar, LoungeBar, WineBar, Birre
    }

    public enum SCONTO_ALTERNATIVO
    {
        Undefined, DrinkOBibita, CaliceOBibita, CaliceODrink, BirraOBibita, BirraODrink, SecondaPizza, PizzaNutella,
        AmaroOCaffe, CaffeOAmaro, SecondoPanino, SecondoKebab, SecondoTagliere, PiattoAperitivo, SecondoPiattoAperitivo,
        Patatine, SecondoPaninoMeta, SecondoKebabMeta, Panino, Tagliere, Antipasto, Dolce, Gelato, Dolcetto, Focaccia,
        Stuzzichino, Spremuta, Acqua, Bibita, Shot
    }

    public enum FASCIA_PREZZO { Undefined, Economica, Media, Alta }
}

namespace DorteTec.Database.Models
{
    public enum STATO_STORIA { Undefined, Accettata, Rifiutata }
}

namespace DorteTec.Database.Model.Prenotazioni
{
    /// <summary>
    /// This enum has no Undefined member, so its default value 0 is AttesaCliente.
    /// </summary>
    public enum STATO_PRENOTAZIONE { AttesaCliente, ClienteArrivato, Rifiutata, Annullata }

    /// <summary>
    /// Undefined is the only member.
    /// </summary>
    public enum STATO_TIMER_PRENOTAZIONE { Undefined }
}
