namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// When packages are updated from the server, in the order of AppConstants.SettingsUpdateOfPackagesList;
    /// LANROVEL_URL marks the server set by the Android updater.
    /// </summary>
    public enum UpdateOfPackage
    {
        AutomaticallyAnyConnection = 0,
        AutomaticallyOnlyViaWiFi = 1,
        NotificationOnly = 2,
        Manually = 3,
        LANROVEL_URL = 4,
        Automatically = AutomaticallyAnyConnection
    }
}
