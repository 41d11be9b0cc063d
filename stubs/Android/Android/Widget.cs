// Stand-in for Android.Widget: Toast, shown on the device as a line.
using Android.Device;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => DeviceHooks.Show("Toast: " + text);
    }
}
