namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Product codes with a role of their own (the built-in demo drive).
    /// </summary>
    public enum DriveType
    {
        IOFW50AW31
    }
}
