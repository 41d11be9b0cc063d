// Stand-in for Xamarin.Essentials' DeviceInfo and DeviceDisplay: an Android phone with a 1080 x 2340 screen.
namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.name == b.name;
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => a.name != b.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && p == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        /// <summary>In pixels.</summary>
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 3);
    }
}
