// Stand-in for Android.Views: the activity's window with its decor view, focus and layout events, and the soft keyboard.
using System;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public Android.OS.IBinder WindowToken { get; } = new WindowBinder();
        public void ClearFocus() { }

        class WindowBinder : Java.Lang.Object, Android.OS.IBinder { }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View();
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    /// <summary>The soft keyboard: the device types through its command line, so it is never up.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();
        public bool IsAcceptingText => false;
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
