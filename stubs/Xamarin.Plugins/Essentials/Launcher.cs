// Stand-in for Xamarin.Essentials' Launcher and Map: what the device opens is shown as a line (DeviceHooks.Show).
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Device;

namespace Xamarin.Essentials
{
    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            DeviceHooks.Show("Browser " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            if (!System.IO.File.Exists(request.File.FullPath)) throw new System.IO.FileNotFoundException("File not found", request.File.FullPath);
            DeviceHooks.Show("File " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            var address = string.Join(", ", new[] { placemark.Thoroughfare, placemark.Locality, placemark.AdminArea, placemark.CountryName }
                .Where(s => !string.IsNullOrWhiteSpace(s)));
            DeviceHooks.Show($"Mappa \"{options?.Name}\" {address}");
            return Task.CompletedTask;
        }
    }
}
