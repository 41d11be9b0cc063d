// Stand-in for Android.App: Application (the app's context) and Activity (lifecycle, activities started for a result, UI thread).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Device;
using Android.OS;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public const string AppPackageName = "com.dortetec.app";
        static readonly Application instance = new Application();

        /// <summary>The application's context.</summary>
        public static new Context Context => instance;
        public override string PackageName => AppPackageName;
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// An activity. The host creates it, sets <see cref="Intent"/> and, on the main thread, calls PerformCreate, PerformStart and
    /// PerformResume (to background: PerformPause, PerformStop; back: PerformStart, PerformResume). The thread of PerformCreate is
    /// the UI thread: its SynchronizationContext runs <see cref="RunOnUiThread"/> and the results of activities started for one.
    /// </summary>
    public class Activity : Context
    {
        /// <summary>The device's own activities (action -> what the user does there -> result code and data).</summary>
        internal static readonly Dictionary<string, Func<Intent, Task<(Result, Intent)>>> SystemActivities = new Dictionary<string, Func<Intent, Task<(Result, Intent)>>>
        {
            [Android.Gms.Auth.Api.SignIn.GoogleSignInApi.SignInAction] = Android.Gms.Auth.Api.SignIn.GoogleSignInApi.RunAccountChooser,
        };

        SynchronizationContext uiThread;

        public Intent Intent { get; set; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        /// <summary>The native view with the focus: none, input comes as typed commands.</summary>
        public Android.Views.View CurrentFocus => null;

        /// <summary>What the host calls to create the activity: keeps the calling thread as its UI thread and runs OnCreate.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            uiThread = SynchronizationContext.Current;
            OnCreate(savedInstanceState);
        }

        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void RunOnUiThread(Action action)
        {
            if (uiThread == null || uiThread == SynchronizationContext.Current) action();
            else uiThread.Post(_ => action(), null);
        }

        /// <summary>A device activity answers through OnActivityResult on the UI thread; another app's is shown and returns nothing.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent.Action != null && SystemActivities.TryGetValue(intent.Action, out var run)) { Answer(run(intent), requestCode); return; }
            StartActivity(intent);
        }

        public void StartActivity(Intent intent)
        {
            var target = intent.ResolveActivity(PackageManager) ?? throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
            DeviceHooks.Show($"[{target.PackageName}] {intent.Action} {intent.Data} {intent.Type}".TrimEnd());
        }

        async void Answer(Task<(Result, Intent)> activity, int requestCode)
        {
            var (resultCode, data) = await activity;
            RunOnUiThread(() => OnActivityResult(requestCode, resultCode, data));
        }
    }
}
