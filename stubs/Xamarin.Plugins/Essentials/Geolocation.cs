// Stand-in for Xamarin.Essentials' Location, Geolocation (the fix from DEVICE_LOCATION) and Geocoding (the DEVICE_PLACES gazetteer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Plugins;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public override string ToString() => FormattableString.Invariant($"Latitude: {Latitude}, Longitude: {Longitude}");
    }

    public enum GeolocationAccuracy { Medium }

    /// <summary>The device has one fix, whatever the accuracy asked.</summary>
    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public static class Geolocation
    {
        /// <summary>The device's position (asks for the location permission first); null when it has no fix.</summary>
        public static async Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (!await DevicePermissions.RequestAsync(DevicePermissions.Location)) throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            var fix = DeviceSettings.Location;
            return fix == null ? null : new Location(fix.Value.Latitude, fix.Value.Longitude);
        }
    }

    public class Placemark
    {
        public string CountryName { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
    }

    /// <summary>Geocoding over the gazetteer: an address is placed at the first place whose name it contains; a position's placemark is the nearest place.</summary>
    public static class Geocoding
    {
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            var place = DeviceSettings.Places.FirstOrDefault(p => address != null && address.Contains(p.Name, StringComparison.OrdinalIgnoreCase));
            IEnumerable<Location> found = place.Name == null ? Array.Empty<Location>() : new[] { new Location(place.Latitude, place.Longitude) };
            return Task.FromResult(found);
        }

        /// <summary>The nearest place of the gazetteer as locality and area (the gazetteer has names only).</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            var places = DeviceSettings.Places;
            if (places.Count == 0) return Task.FromResult<IEnumerable<Placemark>>(Array.Empty<Placemark>());
            var results = new float[1];
            var nearest = places.OrderBy(p => { Android.Locations.Location.DistanceBetween(location.Latitude, location.Longitude, p.Latitude, p.Longitude, results); return results[0]; }).First();
            var placemark = new Placemark { Locality = nearest.Name, SubAdminArea = nearest.Name };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { placemark });
        }
    }
}
