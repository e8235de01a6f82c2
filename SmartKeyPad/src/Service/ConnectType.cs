namespace SmartKeyPad.Service
{
    /// <summary>
    /// How the app is connected to a drive.
    /// </summary>
    public enum ConnectType
    {
        Connected,
        Simulated,
        GDCFile
    }
}
