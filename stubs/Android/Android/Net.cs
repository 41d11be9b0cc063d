// Stand-in for Android.Net.Uri: an immutable URI (file:, content:, http:...).
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        /// <summary>The path; for a file: uri, the file's path on the device.</summary>
        public string Path => System.Uri.TryCreate(text, System.UriKind.Absolute, out var u) ? (u.IsFile ? u.LocalPath : u.AbsolutePath) : text;
        public override string ToString() => text;
    }
}
