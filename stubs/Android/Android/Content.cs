// Stand-in for Android.Content: Context, Intent (with extras), ContentResolver/ContentValues over the device's storage.
using System;
using System.Collections.Generic;
using System.IO;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Android.App.Application.Context.PackageName;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager();

        /// <summary>The system service of that name, or null when the device has none.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
            => name == InputMethodService ? Android.Views.InputMethods.InputMethodManager.Instance : null;

        /// <summary>The media scanner's broadcast (the only one sent) has nothing to do: files are listed from the storage itself.</summary>
        public virtual void SendBroadcast(Intent intent) { }
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1 }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string package) { PackageName = package; }
        public string PackageName { get; }
    }

    /// <summary>An intent: action, data and type, target activity and extras (its flags grant nothing more here).</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionMain = "android.intent.action.MAIN";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        /// <summary>The activity class this intent starts, when it names one.</summary>
        public Type ComponentType { get; }
        public Bundle Extras { get; private set; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, string value) { (Extras ??= new Bundle()).PutString(name, value); return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);

        /// <summary>The activity that handles this intent on the device, or null when no app installed does.</summary>
        public ComponentName ResolveActivity(PM.PackageManager packageManager) => packageManager.Resolve(this);
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>The device's content: MediaStore rows are files under the device's storage.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>Adds a media file (DisplayName in RelativePath) and returns its file: uri.</summary>
        public Android.Net.Uri Insert(Android.Net.Uri collection, ContentValues values)
        {
            values.Values.TryGetValue(Android.Provider.MediaStore.IMediaColumns.RelativePath, out var folder);
            var name = Path.GetFileName(values.Values[Android.Provider.MediaStore.IMediaColumns.DisplayName]);
            var dir = Path.Combine(Android.OS.Environment.StorageFolder, folder ?? Android.OS.Environment.DirectoryPictures);
            Directory.CreateDirectory(dir);
            return Android.Net.Uri.FromFile(new Java.IO.File(Path.Combine(dir, name)));
        }

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(uri.Path);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Portrait = 1 }

    /// <summary>The apps installed on the device and the intent actions their activities handle.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>action -> package of the installed app that handles it.</summary>
        public static readonly Dictionary<string, string> InstalledActivities = new Dictionary<string, string>
        {
            ["com.instagram.share.ADD_TO_STORY"] = "com.instagram.android",
        };

        internal ComponentName Resolve(Intent intent)
        {
            if (intent.ComponentType != null) return new ComponentName(Android.App.Application.Context.PackageName);
            return intent.Action != null && InstalledActivities.TryGetValue(intent.Action, out var package)
                ? new ComponentName(package) : null;
        }
    }
}
