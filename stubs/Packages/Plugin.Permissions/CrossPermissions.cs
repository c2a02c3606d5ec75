// Stand-in for Plugin.Permissions (not served here), with only the members the app calls. The
// phone that runs the app sets Current to its own permissions, which ask the user.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        MediaLibrary,
        Microphone,
        Phone,
        Storage,
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; }
    }
}
