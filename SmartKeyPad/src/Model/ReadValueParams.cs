namespace SmartKeyPad.Model
{
    /// <summary>
    /// Which value of a described parameter to read.
    /// </summary>
    public enum ReadValueParams
    {
        VALUE_TYPE_ACTUAL,
        VALUE_TYPE_DATA_LENGTH,
        VALUE_TYPE_DATA_TYPE,
        VALUE_TYPE_DEFAULT,
        VALUE_TYPE_DISPLAY_STRING,
        VALUE_TYPE_PARAMETER_TYPE
    }
}
