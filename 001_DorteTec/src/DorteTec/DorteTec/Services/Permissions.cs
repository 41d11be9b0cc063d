/*
 * Each method asks the platform permission plugin for one permission, camera, storage or location
 * while in use, and reports whether the app may go on. A permission already granted is not
 * requested again; otherwise the user is prompted once and the new status is used. Granted and
 * Unknown both count as success, and any exception from the plugin gives false instead of being
 * thrown to the caller.
 */
using System;
using System.Threading.Tasks;
using XP = Plugin.Permissions;
using XPA = Plugin.Permissions.Abstractions;

namespace DorteTec.Services
{
    public static class Permissions
    {
        /// <summary>
        /// Returns true when the camera status is Granted or Unknown after at most one request, so
        /// a platform that cannot report a status does not block the caller.
        /// </summary>
        public static async Task<bool> GetCamera()
        {
            try
            {
                var status = await XP.CrossPermissions.Current.CheckPermissionStatusAsync<XP.CameraPermission>();
                if (status != XPA.PermissionStatus.Granted)
                {
                    await XP.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(XPA.Permission.Camera);
                    status = await XP.CrossPermissions.Current.RequestPermissionAsync<XP.CameraPermission>();
                }

                // Denied, Disabled or Restricted give false here; for example a user who refuses
                // the prompt leaves status Denied and the method returns false.
                if (status == XPA.PermissionStatus.Granted || status == XPA.PermissionStatus.Unknown)
                {
                    return await Task.FromResult(true);
                }
                else
                {
                    return await Task.FromResult(false);
                }
            }
            catch (Exception ex)
            {
                return await Task.FromResult(false);
            }
        }

        /// <summary>
        /// Follows the same check-then-request steps as the camera method for storage.
        /// </summary>
        public static async Task<bool> GetStorage()
        {
            try
            {
                var status = await XP.CrossPermissions.Current.CheckPermissionStatusAsync<XP.StoragePermission>();
                if (status != XPA.PermissionStatus.Granted)
                {
                    await XP.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(XPA.Permission.Storage);
                    status = await XP.CrossPermissions.Current.RequestPermissionAsync<XP.StoragePermission>();
                }

                if (status == XPA.PermissionStatus.Granted || status == XPA.PermissionStatus.Unknown)
                {
                    return await Task.FromResult(true);
                }
                else
                {
                    return await Task.FromResult(false);
                }
            }
            catch (Exception ex)
            {
                return await Task.FromResult(false);
            }
        }

        /// <summary>
        /// Asks only for location while the app is in use, not in the background.
        /// </summary>
        public static async Task<bool> GetLocalization()
        {
            try
            {
                var status = await XP.CrossPermissions.Current.CheckPermissionStatusAsync<XP.LocationWhenInUsePermission>();
                if (status != XPA.PermissionStatus.Granted)
                {
                    await XP.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(XPA.Permission.LocationWhenInUse);
                    status = await XP.CrossPermissions.Current.RequestPermissionAsync<XP.LocationWhenInUsePermission>();
                }

                if (status == XPA.PermissionStatus.Granted || status == XPA.PermissionStatus.Unknown)
                {
                    return await Task.FromResult(true);
                }
                else
                {
                    return await Task.FromResult(false);
                }
            }
            catch (Exception ex)
            {
                return await Task.FromResult(false);
            }
        }
    }
}
