namespace DriveSimulator
{
    /// <summary>
    /// One entry of the drive's parameter table, as the device description declares it. Numbers
    /// are held as eight little-endian bytes, strings as their bytes.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// GCI data type name from the description, e.g. UNSIGNED_16 or VISIBLE_STRING.
        /// </summary>
        public string DataType;

        /// <summary>
        /// Display factor (numerator / denominator): display value = raw value * Factor.
        /// </summary>
        public double Factor = 1;

        public string ParameterType;

        public string DisplayAttribute;

        public byte[] Default;

        public byte[] Value;

        public bool IsText
        {
            get { return DataType == "VISIBLE_STRING" || DataType == "OCTET_STRING"; }
        }

        public bool IsSigned
        {
            get { return DataType.StartsWith("INTEGER_"); }
        }

        /// <summary>
        /// Width of a number in bytes.
        /// </summary>
        public int Width
        {
            get
            {
                switch (DataType)
                {
                    case "BOOLEAN":
                    case "INTEGER_8":
                    case "UNSIGNED_8":
                    case "BITFIELD_8":
                        return 1;
                    case "INTEGER_16":
                    case "UNSIGNED_16":
                    case "BITFIELD_16":
                    case "FIXPOINT_16":
                        return 2;
                    case "INTEGER_64":
                    case "UNSIGNED_64":
                        return 8;
                    default:
                        return 4;
                }
            }
        }
    }
}
