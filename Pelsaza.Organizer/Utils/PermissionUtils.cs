using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Pelsaza.Organizer.Utils
{
    public static class PermissionUtils
    {
        /// <summary>
        /// The permission's status, after asking the user when it is not granted yet.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                results.TryGetValue(permission, out status);
            }

            return status;
        }
    }
}
