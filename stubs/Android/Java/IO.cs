// Stand-in for Java.IO.File: a path on the device's storage.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        /// <summary>
        /// A null parent throws here, whereas Java's File treats it as File(child).
        /// </summary>
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public override string ToString() => Path;
    }
}
