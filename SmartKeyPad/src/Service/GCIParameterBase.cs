using SmartKeyPad.Model;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// One parameter of a GCI request: its address "IIII:S" (index in hex, subindex in decimal) and
    /// data type.
    /// </summary>
    public class GCIParameterBase
    {
        public string Address { get; set; }

        public GCIParameterDataType ParamDataType { get; set; }
    }
}
