/*
 * Holds one log parameter: its declared length, type and raw bytes.
 */
namespace SmartKeyPad.Model
{
    public class Parameter
    {
        public byte Length { get; set; }
        public SmartKeyPad.Model.ParameterDataType DataType { get; set; }
        public byte[] Value { get; set; }
    }
}
