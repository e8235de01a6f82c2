namespace SmartKeyPad
{
    /// <summary>
    /// The drive families the app serves.
    /// </summary>
    public enum DeviceType
    {
        i500,
        i900
    }
}
