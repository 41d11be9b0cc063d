using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace DorteTec.Tests.Device
{
    public class GeocodingTests
    {
        [Fact]
        public async Task AddressesArePlacedByTheGazetteerAndPositionsNamedByTheNearestPlace()
        {
            var places = Path.GetTempFileName();
            File.WriteAllLines(places, new[] { "Milano;45.4642;9.19", "Monza;45.5845;9.2744", "Roma;41.9028;12.4964" });
            Environment.SetEnvironmentVariable("DEVICE_PLACES", places);
            try
            {
                var found = (await Geocoding.GetLocationsAsync("Via Torino 5, 20123 milano Italia")).Single();
                Assert.Equal((45.4642, 9.19), (found.Latitude, found.Longitude));
                Assert.Empty(await Geocoding.GetLocationsAsync("Napoli Italia"));
                var placemark = (await Geocoding.GetPlacemarksAsync(45.57, 9.25)).Single();
                Assert.Equal("Monza", placemark.Locality);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_PLACES", null);
                File.Delete(places);
            }
        }
    }
}
