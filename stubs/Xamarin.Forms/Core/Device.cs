// Stand-in for Xamarin.Forms' Device: an Android phone; main-thread calls go through PlatformHost.MainThread.
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// Fixed here; Xamarin.Forms reports the platform it is actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static FlowDirection FlowDirection => FlowDirection.LeftToRight;

        public static void BeginInvokeOnMainThread(Action action)
        {
            var host = PlatformHost.MainThread;
            if (host == null) action();
            else host.BeginInvoke(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            BeginInvokeOnMainThread(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        // Android's sizes for the named font sizes (the XAML names only Medium).
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Medium: return 17;
                // Micro and Large also end up here, so they get the default size, unlike
                // Xamarin.Forms on Android, which gives them their own sizes.
                default: return targetElementType != null && typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }
    }
}
