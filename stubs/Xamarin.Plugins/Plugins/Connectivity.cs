// Stand-in for Plugin.Connectivity: the device's network state from DEVICE_CONNECTED.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();

        class DeviceConnectivity : IConnectivity
        {
            public bool IsConnected => Xamarin.Plugins.DeviceSettings.IsConnected;
        }
    }
}
