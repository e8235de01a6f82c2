namespace SmartKeyPad.Model.Parser
{
    /// <summary>
    /// Parameter types of a device description (ParameterType@Value).
    /// </summary>
    public enum ParameterTypes
    {
        LinearValue,
        AllowedValueList,
        BitField,
        IPv4Address,
        String,
        Array
    }
}
