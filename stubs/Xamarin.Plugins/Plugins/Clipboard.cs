// Stand-in for Plugin.Clipboard: the device's clipboard (one text, shared by the device's apps).
namespace Plugin.Clipboard.Abstractions
{
    public interface IClipboard
    {
        void SetText(string text);
        string GetText();
    }
}

namespace Plugin.Clipboard
{
    using Plugin.Clipboard.Abstractions;

    public static class CrossClipboard
    {
        public static IClipboard Current { get; } = new DeviceClipboard();

        class DeviceClipboard : IClipboard
        {
            string text;
            public void SetText(string text) => this.text = text;
            public string GetText() => text;
        }
    }
}
