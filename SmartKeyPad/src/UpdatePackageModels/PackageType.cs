namespace SmartKeyPad.UpdatePackageModels
{
    /// <summary>
    /// Kinds of packages the app updates; the Android updater names the engineering package in full and keeps error hints and device descriptions in their own folders.
    /// </summary>
    public enum PackageType
    {
        LANROVEL_ENGINEERING,
        HELP,
        LANROVEL_ENGINEERING_PACKAGE = LANROVEL_ENGINEERING,
        ERRORHINTSLOCAL,
        FIRMWARE
    }
}
