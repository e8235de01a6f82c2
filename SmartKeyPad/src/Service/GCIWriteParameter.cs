using SmartKeyPad.Model;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// A parameter to write with its value.
    /// </summary>
    public class GCIWriteParameter : GCIParameterBase
    {
        public GCIWriteParameter(string address, GCIParameterDataType dataType, object writeData)
        {
            Address = address;
            ParamDataType = dataType;
            WriteData = writeData;
        }

        public object WriteData { get; set; }
    }
}
