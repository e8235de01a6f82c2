using SmartKeyPad.Model;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// A parameter to read.
    /// </summary>
    public class GCIReadParameter : GCIParameterBase
    {
        public GCIReadParameter(string address, GCIParameterDataType dataType, int length)
        {
            Address = address;
            ParamDataType = dataType;
            Length = length;
        }

        /// <summary>
        /// A parameter of the connected drive, typed by its description; an address the description
        /// lacks keeps the type NONE.
        /// </summary>
        public GCIReadParameter(string address)
        {
            Address = address;
            string[] parts = address.Split(':');
            ParamDataType = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription
                                .GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE, parts[0], parts[1]);
        }

        /// <summary>
        /// Byte length of the value, from the description.
        /// </summary>
        public int Length { get; }
    }
}
