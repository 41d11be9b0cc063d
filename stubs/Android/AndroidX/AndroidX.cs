// Stand-in for AndroidX: FileProvider (content: uris for the app's files) and AppCompatActivity.
namespace AndroidX.Core.Content
{
    /// <summary>
    /// The context is ignored and every file maps under files/; AndroidX throws
    /// IllegalArgumentException for a file outside its configured paths.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>content://{authority}/files/{name}: the uri another app is granted to read the file by.</summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse($"content://{authority}/files/{System.Uri.EscapeDataString(file.Name)}");
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
