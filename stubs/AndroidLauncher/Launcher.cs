// Stand-in for the Android host's part in starting the app: the launch Intent, the MainLauncher activity's creation, then the screen.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;

namespace Android.Device
{
    /// <summary>
    /// AndroidLauncher [Cliente|Manager|Admin] [Standard|Team] [--firebase URL] [--storage URL]: the Firebase URLs default to
    /// env FIREBASE_URL / FIREBASE_STORAGE_URL, else http://127.0.0.1:9000/. Commands then come from standard input.
    /// </summary>
    public static class Launcher
    {
        public const string AppAssembly = "DorteTec.Droid";

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string version = "Cliente", type = "Standard";
            string firebase = Environment.GetEnvironmentVariable("FIREBASE_URL"), storage = Environment.GetEnvironmentVariable("FIREBASE_STORAGE_URL");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "Cliente": case "Manager": case "Admin": version = args[i]; break;
                    case "Standard": case "Team": type = args[i]; break;
                    case "--firebase" when i + 1 < args.Length: firebase = args[++i]; break;
                    case "--storage" when i + 1 < args.Length: storage = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: AndroidLauncher [Cliente|Manager|Admin] [Standard|Team] [--firebase URL] [--storage URL]");
                        return 2;
                }
            }
            firebase = string.IsNullOrEmpty(firebase) ? "http://127.0.0.1:9000/" : firebase;

            var activity = MainLauncherActivity();
            if (activity == null)
            {
                Console.Error.WriteLine($"No [Activity(MainLauncher = true)] in {AppAssembly}.");
                return 1;
            }
            using var screen = new Screen(Console.Out);
            screen.Launch((Activity)Activator.CreateInstance(activity), Screen.LaunchIntent(version, type, firebase, storage));
            screen.RunConsole(Console.In, Console.IsInputRedirected);
            return 0;
        }

        /// <summary>The activity the device's launcher starts: the app's class marked [Activity(MainLauncher = true)].</summary>
        public static Type MainLauncherActivity() => Assembly.Load(AppAssembly).GetTypes()
            .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
    }
}
