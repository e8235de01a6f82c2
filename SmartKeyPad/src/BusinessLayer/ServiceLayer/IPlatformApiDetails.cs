namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The app's version and permissions on the platform.
    /// </summary>
    public interface IPlatformApiDetails
    {
        string GetVersion();

        long GetVersionCode();

        bool IsStoragePermissionsGranted();

        void RequestStoragePermissions();

        bool ISRequiredPhonePermissionsGranted();

        void RequestPhonePermissions();
    }
}
