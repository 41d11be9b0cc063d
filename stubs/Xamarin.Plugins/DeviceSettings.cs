// Stand-in for the device's sensors, network, gallery and granted permissions: read from the DEVICE_* environment settings and the device's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Device;

namespace Xamarin.Plugins
{
    /// <summary>The device's settings (read at each use, so they can change while the app runs).</summary>
    public static class DeviceSettings
    {
        /// <summary>DEVICE_CONNECTED: "0" = no network; anything else or unset = connected.</summary>
        public static bool IsConnected => Environment.GetEnvironmentVariable("DEVICE_CONNECTED")?.Trim() != "0";

        /// <summary>DEVICE_LOCATION "lat,lon" (invariant culture); unset or unreadable = no fix.</summary>
        public static (double Latitude, double Longitude)? Location
        {
            get
            {
                var parts = Environment.GetEnvironmentVariable("DEVICE_LOCATION")?.Split(',');
                return parts?.Length == 2 && TryParse(parts[0], out var lat) && TryParse(parts[1], out var lon) ? (lat, lon) : null;
            }
        }

        /// <summary>The gazetteer of DEVICE_PLACES: lines "name;lat;lon" (blank lines and lines starting with # skipped).</summary>
        public static IReadOnlyList<(string Name, double Latitude, double Longitude)> Places
        {
            get
            {
                var file = Environment.GetEnvironmentVariable("DEVICE_PLACES");
                if (string.IsNullOrEmpty(file) || !File.Exists(file)) return Array.Empty<(string, double, double)>();
                return File.ReadLines(file).Select(l => l.Split(';'))
                    .Where(p => p.Length >= 3 && p[0].Trim().Length > 0 && !p[0].StartsWith("#") && TryParse(p[1], out _) && TryParse(p[2], out _))
                    .Select(p => (p[0].Trim(), double.Parse(p[1], CultureInfo.InvariantCulture), double.Parse(p[2], CultureInfo.InvariantCulture))).ToList();
            }
        }

        /// <summary>The pictures in the DEVICE_PHOTOS folder (the gallery, and what the camera can shoot), by file name.</summary>
        public static IReadOnlyList<string> Photos
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("DEVICE_PHOTOS");
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return Array.Empty<string>();
                string[] kinds = { ".jpg", ".jpeg", ".png", ".gif", ".webp", ".bmp" };
                return Directory.GetFiles(folder).Where(f => kinds.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToList();
            }
        }

        static bool TryParse(string s, out double value) => double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>Android's runtime permissions: asked once through the device's dialog, remembered when granted.</summary>
    internal static class DevicePermissions
    {
        public const string Camera = "android.permission.CAMERA", Storage = "android.permission.READ_EXTERNAL_STORAGE", Location = "android.permission.ACCESS_FINE_LOCATION";
        static readonly object gate = new object();
        static string StoreFile => Path.Combine(DeviceHooks.DataFolder, "permissions.txt");

        public static bool IsGranted(string permission)
        {
            lock (gate) return File.Exists(StoreFile) && File.ReadAllLines(StoreFile).Contains(permission);
        }

        /// <summary>Granted already, or the user's answer to the system dialog ("Consenti"); no dialog on the device grants it.</summary>
        public static async Task<bool> RequestAsync(string permission)
        {
            if (IsGranted(permission)) return true;
            var question = permission switch
            {
                Camera => "Consentire a DorteTec di scattare foto e registrare video?",
                Location => "Consentire a DorteTec di accedere alla posizione di questo dispositivo?",
                _ => "Consentire a DorteTec di accedere a foto e contenuti multimediali sul dispositivo?",
            };
            var granted = DeviceHooks.Dialog == null || string.Equals(await DeviceHooks.AskAsync(question, "Consenti", "Non consentire"), "Consenti", StringComparison.OrdinalIgnoreCase);
            if (granted) lock (gate) File.AppendAllLines(StoreFile, new[] { permission });
            return granted;
        }
    }
}
