namespace SmartKeyPad.Model
{
    /// <summary>
    /// Severity of a logbook entry.
    /// </summary>
    public enum SeverityType
    {
        None,
        Information,
        Warning,
        Error,
        FatalError
    }
}
