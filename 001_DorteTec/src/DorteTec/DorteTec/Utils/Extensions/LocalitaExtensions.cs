/*
 * Extension helpers for Localita lists: they map places to view models, pull out city, area and
 * country name lists, and pick places by distance from a Location using Localization.GetDistance.
 * The name helpers return new lists. The area and country lists remove duplicates and keep the
 * order of first appearance, while the city list keeps every entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorteTec.Database.Model;
using DorteTec.Services;
using DorteTec.Views.Models;
using Xamarin.Essentials;

namespace DorteTec.Utils.Extensions
{
    public static class LocalitaExtensions
    {
        public static ObservableCollection<LocalitaViewModel> ToViewModels(this List<Localita> localita)
        {
            ObservableCollection<LocalitaViewModel> viewModels = new ObservableCollection<LocalitaViewModel>();

            foreach (Localita element in localita)
            {
                viewModels.Add(element.ToViewModel());
            }
            return viewModels;
        }

        public static LocalitaViewModel ToViewModel(this Localita localita)
        {
            return new LocalitaViewModel()
            {
                Nome = localita.Nome,
                Nazione = localita.Nazione,
                Area = localita.Area,
                Latitudine = localita.Latitudine,
                Longitudine = localita.Longitudine
            };
        }

        /// <summary>
        /// Keeps duplicates and order; see GetAllProvinceNames for the deduplicated variant.
        /// </summary>
        public static List<string> GetAllCityNames(this List<Localita> localita)
        {
            List<string> cityName = new List<string>();
            foreach (Localita element in localita)
            {
                cityName.Add(element.Nome);
            }
            return cityName;
        }

        /// <summary>
        /// Compares areas with an exact, case-sensitive string match.
        /// </summary>
        public static List<string> GetCityNamesByArea(this List<Localita> localita, string area)
        {
            List<string> cityName = new List<string>();
            foreach (Localita element in localita)
            {
                if (element.Area == area)
                {
                    cityName.Add(element.Nome);
                }
            }
            return cityName;
        }

        public static List<string> GetAllProvinceNames(this List<Localita> localita)
        {
            List<string> provinceNames = new List<string>();
            foreach (Localita element in localita)
            {
                if (!provinceNames.Contains(element.Area))
                {
                    provinceNames.Add(element.Area);
                }
            }
            return provinceNames;
        }

        public static List<string> GetAllNazioniNames(this List<Localita> localita)
        {
            List<string> nazioniNames = new List<string>();
            foreach (Localita element in localita)
            {
                if (!nazioniNames.Contains(element.Nazione))
                {
                    nazioniNames.Add(element.Nazione);
                }
            }
            return nazioniNames;
        }

        /// <summary>
        /// Linear scan for the nearest place. When two places are equally distant, the earlier one
        /// in the list wins because only a strictly smaller distance replaces it. An empty list
        /// returns null.
        /// </summary>
        public static Localita GetLocalitaFromLocation(this List<Localita> localita, Location source)
        {
            if (localita.Count > 0)
            {
                Localita loc = localita.FirstOrDefault();
                double v = Localization.GetDistance(loc.Latitudine, loc.Longitudine, source);
                foreach (Localita element in localita)
                {
                    double d = Localization.GetDistance(element.Latitudine, element.Longitudine, source);
                    if (v > d)
                    {
                        loc = element;
                        v = d;
                    }
                }
                return loc;
            }
            return null;
        }

        /// <summary>
        /// Returns places closer than 60 distance units, sorted nearest first. If none are that
        /// close, it falls back to all places sorted by distance. With a null location it returns
        /// an unsorted copy. An empty input gives an empty list.
        /// </summary>
        public static List<Localita> GetCurrentLocalitaVicine(this List<Localita> localita, Location location)
        {
            List<Localita> localitaVicine = new List<Localita>();
            if (localita.Count > 0)
            {
                if (location != null)
                {
                    localitaVicine = localita.Where(y => Localization.GetDistance(y.Latitudine, y.Longitudine, location) < 60).OrderBy(x => Localization.GetDistance(x.Latitudine, x.Longitudine, location)).ToList();
                }
                else
                {
                    localitaVicine = localita.ToList();
                }
            }
            if (localitaVicine.Count < 1)
            {
                if (location != null)
                {
                    localitaVicine = localita.OrderBy(x => Localization.GetDistance(x.Latitudine, x.Longitudine, location)).ToList();
                }
                else
                {
                    localitaVicine = localita.ToList();
                }
            }
            return localitaVicine;
        }
    }
}
