// Stand-in for Xamarin.Essentials.MainThread and Platform.Init: the app's main thread is the Xamarin.Forms host's UI loop.
using System;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        /// <summary>True on the host's UI loop; with no host there is only one thread of the app's and it is the main one.</summary>
        public static bool IsMainThread => PlatformHost.MainThread?.IsMainThread ?? true;
    }

    public static class Platform
    {
        /// <summary>Nothing of Essentials' here needs the activity.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
    }
}
