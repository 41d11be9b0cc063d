// Stand-in for Xamarin.Essentials.SecureStorage: key/value pairs kept in a file of the device's (securestorage.json in its data folder).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Device;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Values go into the JSON file as plain text, whereas Xamarin.Essentials encrypts each value
    /// with a key kept in the Android keystore.
    /// </summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();
        static string StoreFile => Path.Combine(DeviceHooks.DataFolder, "securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (gate) return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate) Update(values => values[key] = value);
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (gate) File.Delete(StoreFile);
        }

        static Dictionary<string, string> Read()
            => File.Exists(StoreFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StoreFile)) : new Dictionary<string, string>();

        static void Update(System.Action<Dictionary<string, string>> change)
        {
            var values = Read();
            change(values);
            File.WriteAllText(StoreFile, JsonSerializer.Serialize(values));
        }
    }
}
