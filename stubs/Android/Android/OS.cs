// Stand-in for Android.OS: Bundle, the device's build (an API 33 phone) and its public storage folders.
using System.Collections.Generic;
using Android.Device;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
    }

    public interface IBinder : Android.Runtime.IJavaObject { }

    public enum BuildVersionCodes { Q = 29, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    /// <summary>The device's shared storage: a "storage" folder in the device's data folder.</summary>
    public static class Environment
    {
        public static string DirectoryDcim => "DCIM";
        public static string DirectoryPictures => "Pictures";

        internal static string StorageFolder => System.IO.Path.Combine(DeviceHooks.DataFolder, "storage");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(StorageFolder, type);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
