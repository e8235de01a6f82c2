namespace SmartKeyPad.Model
{
    /// <summary>
    /// States of the i900 logbook export and parse.
    /// </summary>
    public enum LogbookTransact
    {
        InActive,
        ExportInitiated,
        ExportSuccess,
        ExportError,
        ParseSuccess
    }
}
