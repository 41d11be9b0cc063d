// Stand-in for Android.Runtime (Mono.Android): the bound-object interface and the resource id manager of the generated Resource classes.
namespace Android.Runtime
{
    public interface IJavaObject : System.IDisposable
    {
        System.IntPtr Handle { get; }
    }

    public static class ResourceIdManager
    {
        /// <summary>Renumbers libraries' resource ids to the app's on a device; here each Resource class keeps its own ids, so there is nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}
