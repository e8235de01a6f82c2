using SmartKeyPad.Droid.Services;

namespace SmartKeyPad.Droid.Utils
{
    /// <summary>
    /// Request codes of the app's permission requests, as PlatformApiDetails sends them.
    /// </summary>
    public enum EPermission
    {
        ReadWriteStorage = PlatformApiDetails.REQUEST_ID,
        RequestCameraPermissionCode = PlatformApiDetails.MULTIPLE_REQUEST_ID
    }
}
