// Stand-in for Plugin.Media: the camera and the gallery offer the pictures of DEVICE_PHOTOS in a picker dialog (answered with a file name).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Device;
using Plugin.Media.Abstractions;
using Xamarin.Plugins;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class PickMediaOptions { }

    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(string permission) : base(permission + " permission(s) are required.") { }
    }

    /// <summary>A photo on the device: its path, and a new stream over it at each call.</summary>
    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();

        class DeviceMedia : IMedia
        {
            /// <summary>The camera shoots one of the pictures and saves it in the app's Pictures/{Directory}/{Name} (numbered if taken).</summary>
            public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                if (!await DevicePermissions.RequestAsync(DevicePermissions.Camera)) throw new MediaPermissionException("Camera");
                var picture = await ChooseAsync("Fotocamera: scegli la foto da scattare");
                if (picture == null) return null;
                var folder = System.IO.Path.Combine(DeviceHooks.DataFolder, "storage", "Android", "data", Android.App.Application.AppPackageName, "files", "Pictures", options?.Directory ?? "");
                Directory.CreateDirectory(folder);
                var name = options?.Name ?? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg";
                var target = System.IO.Path.Combine(folder, name);
                for (int i = 1; File.Exists(target); i++)
                    target = System.IO.Path.Combine(folder, System.IO.Path.GetFileNameWithoutExtension(name) + "_" + i + System.IO.Path.GetExtension(name));
                File.Copy(picture, target);
                return new MediaFile(target);
            }

            public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                if (!await DevicePermissions.RequestAsync(DevicePermissions.Storage)) throw new MediaPermissionException("Storage");
                var picture = await ChooseAsync("Galleria: scegli una foto");
                return picture == null ? null : new MediaFile(picture);
            }

            /// <summary>The picture whose file name is answered (exactly, else the only one containing the answer); null when cancelled or none.</summary>
            static async Task<string> ChooseAsync(string title)
            {
                var photos = DeviceSettings.Photos;
                if (photos.Count == 0) return null;
                var names = photos.Select(System.IO.Path.GetFileName).ToList();
                var answer = await DeviceHooks.AskAsync(title, names.Append("Annulla").ToArray());
                if (answer == null) return null;
                var matches = photos.Where(p => System.IO.Path.GetFileName(p).Equals(answer, StringComparison.OrdinalIgnoreCase)).ToList();
                if (matches.Count == 0) matches = photos.Where(p => System.IO.Path.GetFileName(p).Contains(answer, StringComparison.OrdinalIgnoreCase)).ToList();
                return matches.Count == 1 ? matches[0] : null;
            }
        }
    }
}
