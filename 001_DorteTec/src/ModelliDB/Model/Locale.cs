/*
 * Holds one venue: identity, address, coordinates, contact, price band, and lists of meals,
 * categories, cuisine types and menu entries. Equals tests whether two venues have the same
 * descriptive content. The constructor gives every list an empty instance, and Populate fills the
 * scalar fields afterwards, so a Locale is usable with or without Populate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorteTec.Database.Model
{
    public class Locale : IEquatable<Locale>
    {
        public string IdLocale;
        public string IdRistoratore;
        public string NomeAttività;
        public string Immagine;
        public string Via;
        public string Localita;
        public string Area;
        public string Quartiere;
        public string Nazione;
        public bool IsValid;
        public List<Pasto> Pasti;
        public List<CATEGORIA_ATTIVITA> Categorie;
        public List<TIPO_CUCINA> TipiCucina;
        public string Instagram;
        public List<string> Menu;
        public FASCIA_PREZZO FasciaPrezzo;
        public string Telefono;

        public double Latitudine;
        public double Longitudine;

        /// <summary>
        /// IdLocale starts as an empty string rather than null. Every list starts empty, so Equals
        /// can read this side's counts without null checks.
        /// </summary>
        public Locale()
        {
            IdLocale = "";
            Pasti = new List<Pasto>();
            Categorie = new List<CATEGORIA_ATTIVITA>();
            TipiCucina = new List<TIPO_CUCINA>();
            Menu = new List<string>();
            FasciaPrezzo = FASCIA_PREZZO.Undefined;
        }

        /// <summary>
        /// Compares the descriptive string fields, then each of the four lists as an unordered
        /// collection of equal size. IdLocale, IdRistoratore, the coordinates, IsValid and
        /// FasciaPrezzo are not compared. Example: Categorie [A, B] against [B, A] matches, while
        /// [A] against [A, B] fails on the count.
        /// </summary>
        public bool Equals(Locale other)
        {
            var classDataMatch = 
                NomeAttività == other.NomeAttività &&
                Immagine == other.Immagine &&
                Via == other.Via &&
                Localita == other.Localita &&
                Area == other.Area &&
                Quartiere == other.Quartiere &&
                Nazione == other.Nazione &&
                Instagram == other.Instagram &&
                Telefono == other.Telefono;

            // When the counts differ, the loop is skipped and the false count flag fails the final
            // result instead.
            var categoriesCountMatch = Categorie.Count == other.Categorie.Count;
            if (categoriesCountMatch)
            {
                foreach(var cuisine in Categorie)
                {
                    if (!other.Categorie.Contains(cuisine))
                    {
                        return false;
                    }
                }
            }

            var cuisineCountMatch = TipiCucina.Count == other.TipiCucina.Count;
            if (cuisineCountMatch)
            {
                foreach (var cuisine in TipiCucina)
                {
                    if (!other.TipiCucina.Contains(cuisine))
                    {
                        return false;
                    }
                }
            }

            var menuCountMatch = Menu.Count == other.Menu.Count;
            if (menuCountMatch)
            {
                foreach(var menu in Menu)
                {
                    if (!other.Menu.Contains(menu))
                    {
                        return false;
                    }
                }
            }

            // Pasto does not override Equals, so Contains here matches only the same Pasto
            // objects, not Pasto objects with equal content.
            var mealCountMatch = Pasti.Count == other.Pasti.Count;
           
            if (mealCountMatch)
            {
                foreach(var meal in Pasti)
                {
                    if (!other.Pasti.Contains(meal))
                    {
                        return false;
                    }
                }
            }

            return classDataMatch && categoriesCountMatch && cuisineCountMatch && menuCountMatch && mealCountMatch;
        }

        /// <summary>
        /// Sets every scalar field. It does not touch the lists or FasciaPrezzo, so those keep
        /// whatever the constructor or earlier code put there.
        /// </summary>
        public void Populate(string idLocale, string idRistoratore, string nomeAttività, string immagine, string via,
            string localita, string area, string quartiere, string nazione, string instagram, string telefono, double latitudine, double longitudine, bool isValid)
        {
            IdLocale = idLocale;
            IdRistoratore = idRistoratore;
            NomeAttività = nomeAttività;
            Immagine = immagine;
            Via = via;
            Localita = localita;
            Area = area;
            Quartiere = quartiere;
            Nazione = nazione;
            Instagram = instagram;
            Telefono = telefono;
            Latitudine = latitudine;
            Longitudine = longitudine;
            IsValid = isValid;
        }
    }
}
