// Stand-in for Plugin.Permissions: the device's runtime permissions (the same ones Xamarin.Essentials asks for).
using System.Threading.Tasks;
using Xamarin.Plugins;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Plugin.Permissions also has Disabled and Restricted, and the calls here give only Granted or
    /// Denied, never Unknown.
    /// </summary>
    public enum PermissionStatus { Denied, Granted, Unknown }

    /// <summary>
    /// Plugin.Permissions lists many more permissions, such as Contacts or Microphone, but only
    /// these three exist here.
    /// </summary>
    public enum Permission { Camera, Storage, LocationWhenInUse }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }

    public abstract class BasePermission
    {
        internal abstract string AndroidPermission { get; }
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public class CameraPermission : BasePermission { internal override string AndroidPermission => DevicePermissions.Camera; }
    public class StoragePermission : BasePermission { internal override string AndroidPermission => DevicePermissions.Storage; }
    public class LocationWhenInUsePermission : BasePermission { internal override string AndroidPermission => DevicePermissions.Location; }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissionsPlugin();

        class DevicePermissionsPlugin : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
                => Task.FromResult(DevicePermissions.IsGranted(new T().AndroidPermission) ? PermissionStatus.Granted : PermissionStatus.Denied);

            public async Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
                => await DevicePermissions.RequestAsync(new T().AndroidPermission) ? PermissionStatus.Granted : PermissionStatus.Denied;

            /// <summary>Android shows a rationale only after a denial; this device never records denials, so there is none to show.</summary>
            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
        }
    }
}
