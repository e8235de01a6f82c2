namespace SmartKeyPad.Util
{
    /// <summary>
    /// The 32-bit CRC an i900 logbook export carries: plain CRC-32 (reflected, polynomial
    /// 0xEDB88320, initial and final value 0xFFFFFFFF).
    /// </summary>
    public static class Checksum
    {
        private static readonly uint[] table = createTable();

        public static uint GetCRCChecksum(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte value in data)
            {
                crc = table[(crc ^ value) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static uint[] createTable()
        {
            uint[] crcTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                crcTable[n] = c;
            }
            return crcTable;
        }
    }
}
