namespace SmartKeyPad.Service
{
    /// <summary>
    /// The GCI request kinds; the number is what a request carries in its first two bytes (see
    /// GciRequest).
    /// </summary>
    public enum GCIRequestType
    {
        ReadParameter = 1,
        WriteParameter = 2,
        ReadBlockParameter = 3,
        WriteBlockParameter = 4,
        GetSegmentSize = 5,
        GetFileSize = 6,
        OpenFile = 7,
        ReadFile = 8,
        CloseFile = 9,

        /// <summary>
        /// A single request whose reply carries the value: the identification reads ask for it,
        /// and it travels as a ReadParameter.
        /// </summary>
        WriteRequestReply = ReadParameter
    }
}
