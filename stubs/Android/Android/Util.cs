// Stand-in for Android.Util.Log: the device's log (to standard error).
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) { System.Console.Error.WriteLine($"D/{tag}: {msg}"); return 0; }
    }
}
