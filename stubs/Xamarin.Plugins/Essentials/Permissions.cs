// Stand-in for Xamarin.Essentials.Permissions: the device's runtime permissions, asked through its dialog.
using System.Threading.Tasks;
using Xamarin.Plugins;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only Denied and Granted exist here, whereas Xamarin.Essentials also has Unknown, Disabled
    /// and Restricted.
    /// </summary>
    public enum PermissionStatus { Denied, Granted }

    public class PermissionException : System.UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal abstract string AndroidPermission { get; }
        }

        public class Photos : BasePermission { internal override string AndroidPermission => DevicePermissions.Storage; }

        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => await DevicePermissions.RequestAsync(new TPermission().AndroidPermission) ? PermissionStatus.Granted : PermissionStatus.Denied;
    }
}
