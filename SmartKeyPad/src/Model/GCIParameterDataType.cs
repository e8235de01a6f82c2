namespace SmartKeyPad.Model
{
    /// <summary>
    /// Data types of drive parameters, as the device descriptions name them; the number is what a
    /// request entry carries on the wire (see GciRequest).
    /// </summary>
    public enum GCIParameterDataType
    {
        NONE = 0,
        BOOLEAN = 1,
        INTEGER_8 = 2,
        INTEGER_16 = 3,
        INTEGER_32 = 4,
        UNSIGNED_8 = 5,
        UNSIGNED_16 = 6,
        UNSIGNED_32 = 7,
        FLOAT_32 = 8,
        VISIBLE_STRING = 9,
        OCTET_STRING = 10,
        INTEGER_64 = 21,
        UNSIGNED_64 = 27,
        BITFIELD_8 = 40,
        BITFIELD_16 = 41,
        BITFIELD_32 = 42,
        FIXPOINT_16 = 43,
        FIXPOINT_32 = 44,
        FLOATING_POINT = 45,
        CHAR128 = 46,
        BITSET_32 = 47
    }
}
