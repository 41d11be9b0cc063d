// Stand-in for Xamarin.Forms' Device: an Android phone; main-thread calls and timers go through PlatformHost.MainThread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static FlowDirection FlowDirection => FlowDirection.LeftToRight;
        public static IReadOnlyList<string> Flags { get; private set; } = new string[0];
        public static bool IsInvokeRequired => PlatformHost.MainThread != null && !PlatformHost.MainThread.IsMainThread;

        public static void SetFlags(IReadOnlyList<string> flags) => Flags = flags ?? new string[0];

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

        // Calls callback on the main thread every interval until it returns false.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (timer == null) return;
                if (!callback()) { timer?.Dispose(); timer = null; }
            }), null, interval, interval);
        }

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone = default) => Android;

        // Android's sizes for the named font sizes.
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes = false)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return targetElementType != null && typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }
}
