namespace SmartKeyPad.Model
{
    /// <summary>
    /// Data types of the values in an i900 logbook entry.
    /// </summary>
    public enum ParameterDataType
    {
        None,
        Bool,
        Signed8,
        Signed16,
        Signed32,
        Signed64,
        Unsigned8,
        Unsigned16,
        Unsigned32,
        Unsigned64,
        StringUTF8,
        Utf8,
        TextRefId,
        TextListRefId
    }
}
