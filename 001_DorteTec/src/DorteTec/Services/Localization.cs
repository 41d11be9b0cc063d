/*
 * Static helpers over Xamarin.Essentials for finding where the device is, geocoding addresses and
 * measuring distances in kilometres. Every lookup catches any exception: the position calls return
 * null and the name calls return an empty string, so callers check results instead of catching.
 * GetDistance applies the haversine formula with an Earth radius of 6371 km.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DorteTec.Services
{
    /// <summary>
    /// Device position, geocoding of addresses and distances in kilometres.
    /// </summary>
    public static class Localization
    {
        const double EarthRadiusKm = 6371.0;

        public static double GetDistance(double latitudine, double longitudine, Location location)
        {
            // A missing location gives double.MaxValue, so it ranks after every real distance in
            // any comparison.
            if (location == null) return double.MaxValue;
            double dLat = ToRadians(location.Latitude - latitudine);
            double dLon = ToRadians(location.Longitude - longitudine);
            // a is the haversine of the central angle, and the Atan2 form turns it into that
            // angle. Two points one degree of latitude apart give dLat 0.017453 rad, a of about
            // 0.00007615 and about 111.19 km.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(latitudine)) * Math.Cos(ToRadians(location.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Wraps the second point in a Location, so this overload never takes the null branch.
        /// </summary>
        public static double GetDistance(double latitudine, double longitudine, double latitudine2, double longitudine2)
        {
            return GetDistance(latitudine, longitudine, new Location(latitudine2, longitudine2));
        }

        public static async Task<Location> LocalizeYou()
        {
            try
            {
                // Medium accuracy is requested. Denied permission, no fix or any other failure all
                // end in null.
                return await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<Location> LocalizeAddress(string address)
        {
            try
            {
                var locations = await Geocoding.GetLocationsAsync(address);
                // Only the first of possibly several matches is used, and no match gives null.
                return locations?.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<string> GetLocalitaName(Location location)
        {
            var placemark = await GetPlacemark(location);
            // Gives an empty string both when the lookup fails and when the placemark has no
            // Locality.
            return placemark?.Locality ?? "";
        }

        public static async Task<string> GetSubAdminAreaName(Location location)
        {
            var placemark = await GetPlacemark(location);
            // Falls back to an empty string the same way as GetLocalitaName.
            return placemark?.SubAdminArea ?? "";
        }

        static async Task<Placemark> GetPlacemark(Location location)
        {
            try
            {
                var placemarks = await Geocoding.GetPlacemarksAsync(location);
                return placemarks?.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Degrees to radians, e.g. 180 becomes π.
        /// </summary>
        static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }
}
