namespace Torritix.Client.SecurityTools
{
    /// <summary>
    /// Implementation of cycle redundancy check algorithm 8.
    /// </summary>
    public static class Crc8
    {
        private static byte[] table = new byte[256];

        private const byte poly = 0xD5;

        /// <summary>
        /// Generate table needed for crc-8 checksum calculation.
        /// </summary>
        static Crc8()
        {
            // The table is MSB-first for polynomial 0xD5, used with initial value 0 and no final
            // XOR.
            for (int i = 0; i < 256; ++i)
            {
                int temp = i;
                for (int j = 0; j < 8; ++j)
                {
                    if ((temp & 0x80) != 0)
                    {
                        // Bits shifted above bit 7 are never tested and the cast below drops them.
                        temp = (temp << 1) ^ poly;
                    }
                    else
                    {
                        temp <<= 1;
                    }
                }
                table[i] = (byte)temp;
            }
        }

        /// <summary>
        /// Take byte stream input and generate a crc checksum byte.
        /// </summary>
        /// <param name="bytes">The byte stream to checksum</param>
        /// <returns>the 8 bit checksum</returns>
        public static byte ComputeChecksum(byte[] bytes)
        {
            // A null or empty input returns 0.
            byte checksum = 0;
            if (bytes != null && bytes.Length > 0)
                foreach (byte b in bytes)
                {
                    // Both operands are bytes, so the index always stays within 0 to 255.
                    checksum = table[checksum ^ b];
                }
            return checksum;
        }
    }
}
