// Stand-in for Xamarin.Forms.Platform.Android's Forms (Init, Context) and FormsAppCompatActivity: the activity that hosts the Forms application.
using System.IO;
using Android.Content;
using Android.Device;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was initialised with.</summary>
        public static Context Context { get; private set; }

        /// <summary>Keeps the activity; Application.Properties are stored in the device's PropertyStore.forms (unless the host chose a file).</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            // Only the activity and the properties path are kept; Xamarin.Forms' Init also sets up
            // Device and the renderers.
            Context = activity;
            PlatformHost.PropertiesPath ??= Path.Combine(DeviceHooks.DataFolder, "PropertyStore.forms");
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Hosts the application: LoadApplication makes it the current one; the activity's first OnStart starts it (OnStart),
    /// OnStop puts it to sleep (OnSleep) and a later OnStart resumes it (OnResume), as Android's lifecycle drives them.
    /// </summary>
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool started, stopped;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null) return;
            if (!started) application.SendStart();
            else if (stopped) application.SendResume();
            started = true;
            stopped = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (application == null || stopped) return;
            stopped = true;
            application.SendSleep();
        }
    }
}
