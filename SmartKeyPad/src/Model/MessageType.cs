namespace SmartKeyPad.Model
{
    /// <summary>
    /// Kind of a logbook message.
    /// </summary>
    public enum MessageType
    {
        Unknown,
        Info,
        Warning,
        Error
    }
}
